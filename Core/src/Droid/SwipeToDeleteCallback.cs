/*
 * Turns a horizontal swipe on a RecyclerView row into a call with that row's adapter position. The
 * constructor is private, so the static factory is the only way to build it; the factory wraps it
 * in an ItemTouchHelper and attaches that helper to the list.
 */
using System;
using Android.Content;
using Android.Support.V7.Widget;
using Android.Support.V7.Widget.Helper;

namespace Droid
{
    /// <summary>
    /// Swiping a row of a list left or right hands its position to the callback.
    /// </summary>
    public class SwipeToDeleteCallback : ItemTouchHelper.SimpleCallback
    {
        readonly Action<int> _onSwiped;

        /// <summary>
        /// Zero drag directions with left and right swipe directions lets rows be swiped either way
        /// but never dragged.
        /// </summary>
        SwipeToDeleteCallback(Action<int> onSwiped) : base(0, ItemTouchHelper.Left | ItemTouchHelper.Right)
        {
            _onSwiped = onSwiped;
        }

        public static ItemTouchHelper CreateAndAttachToRecyclerView(Context context, RecyclerView recyclerView, Action<int> onSwiped)
        {
            var helper = new ItemTouchHelper(new SwipeToDeleteCallback(onSwiped));
            helper.AttachToRecyclerView(recyclerView);
            return helper;
        }

        public override bool OnMove(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, RecyclerView.ViewHolder target) => false;

        public override void OnSwiped(RecyclerView.ViewHolder viewHolder, int direction) => _onSwiped(viewHolder.AdapterPosition);
    }
}
