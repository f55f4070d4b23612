/*
 * Builds one drawer entry as a vertical stack of icon, label and a drop-down that starts hidden.
 * Only the Builder can create it, and it fills the private fields directly. A click on the label
 * or on a sub-item calls the shared click action with a tag. The owner uses the public methods to
 * open or close the drop-down and to mark or rename sub-items by tag.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;
using CORE.Enums;

namespace Droid.Views
{
    /// <summary>
    /// One entry of the drawer: an icon and a label, and for a parent the drop-down of its sub-items.
    /// A tap on the label or on a sub-item hands its tag to the click action.
    /// </summary>
    public class MenuItemView : LinearLayout
    {
        readonly ImageView _icon;
        readonly TextView _label;
        readonly LinearLayout _dropDown;
        /// <summary>
        /// Sub-item views are keyed by their tag, so selecting and renaming can find them.
        /// </summary>
        readonly Dictionary<MenuItemTag, TextView> _subItems = new Dictionary<MenuItemTag, TextView>();
        Action<MenuItemTag> _onClick;

        MenuItemView(Context context) : base(context)
        {
            Orientation = Orientation.Vertical;
            _icon = new ImageView(context);
            _label = new TextView(context);
            _dropDown = new LinearLayout(context) { Orientation = Orientation.Vertical, Visibility = ViewStates.Gone };
            AddView(_icon);
            AddView(_label);
            AddView(_dropDown);
        }

        public string Text
        {
            get => _label.Text;
            set => _label.Text = value;
        }

        public bool IsSelected
        {
            get => _label.Selected;
            set => _label.Selected = value;
        }

        public void OpenDropDown() => _dropDown.Visibility = ViewStates.Visible;

        public void CloseDropDown() => _dropDown.Visibility = ViewStates.Gone;

        public void SelectDropDown(MenuItemTag tag)
        {
            // Selects the sub-item with this tag and deselects all others; a tag that no sub-item
            // has deselects them all.
            foreach (var item in _subItems)
                item.Value.Selected = item.Key == tag;
        }

        public void ChangeDropDown(MenuItemTag tag, string text)
        {
            // A tag with no sub-item is ignored.
            if (_subItems.TryGetValue(tag, out var item))
                item.Text = text;
        }

        public class Builder
        {
            readonly MenuItemView _view;
            MenuItemTag _tag;

            public Builder(Context context)
            {
                _view = new MenuItemView(context);
            }

            public Builder SetIcon(int icon)
            {
                _view._icon.SetImageResource(icon);
                return this;
            }

            public Builder SetLabel(string label)
            {
                _view.Text = label;
                return this;
            }

            public Builder SetTag(MenuItemTag tag)
            {
                _tag = tag;
                return this;
            }

            public Builder SetOnClick(Action<MenuItemTag> onClick)
            {
                _view._onClick = onClick;
                return this;
            }

            /// <summary>
            /// A parent's label opens its drop-down through the click action (MenuView.SetSelected).
            /// </summary>
            public Builder SetIsDropDown(bool isDropDown)
            {
                return this;
            }

            public Builder AddSubMenuItem(string label, MenuItemTag tag)
            {
                var item = new TextView(_view.Context) { Text = label };
                // The click action is read at the moment of the tap, so SetOnClick may come before
                // or after the sub-items are added.
                item.Click += (sender, e) => _view._onClick?.Invoke(tag);
                // A repeated tag points the dictionary at the new view, while the earlier view
                // stays in the drop-down.
                _view._subItems[tag] = item;
                _view._dropDown.AddView(item);
                return this;
            }

            public MenuItemView Create()
            {
                // The tag is copied when Create runs, so SetTag must be called before Create to
                // reach the label's click.
                var tag = _tag;
                _view._label.Click += (sender, e) => _view._onClick?.Invoke(tag);
                return _view;
            }
        }
    }
}
