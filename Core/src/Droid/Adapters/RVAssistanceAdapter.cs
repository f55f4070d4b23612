/*
 * Shows a list of AssistanceCenter records in a RecyclerView and makes the email, phone and
 * address parts of each row open the mail composer, the dialer or an external map app when
 * touched. CreateHolder inflates one row layout per holder. OnBindViewHolder passes the record at
 * that position to the holder's Bind, which stores it in Item and fills the text views. The touch
 * handlers are wired once, in the holder's constructor, and read Item only when they fire. Because
 * holders are recycled, a handler always acts on the record most recently bound to its row.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Content;

namespace Droid.Adapters
{
    using System;
    using Android.Support.V7.Widget;
    using Android.Views;
    using Android.Widget;

    using Ralrarex.Core.Extensions;
    using Ralrarex.Droid.Anim.Views;
    using Ralrarex.Droid.Extensions;
    using Ralrarex.Droid.Widgets;

    using Core;
    using Core.Model;

    using Plugin.ExternalMaps;
    using Plugin.Messaging;

    using Rx.Extensions;

    public class RVAssistanceAdapter : RVBaseAdapter<AssistanceCenter, RVAssistanceAdapter.ViewHolder>
    {
        /// <summary>
        /// ToList builds a new list, so the adapter works on its own copy and later changes to the
        /// caller's list do not reach it.
        /// </summary>
        public RVAssistanceAdapter(IList<AssistanceCenter> dataSource)
            : base(dataSource.ToList()) { }

        public class ViewHolder : RecyclerView.ViewHolder
        {
            /// <summary>
            /// Set by Bind and read by the touch handlers at touch time, not at wiring time.
            /// </summary>
            private AssistanceCenter Item;
            private TextView Location { get; set; }
            private LinearLayout LLAddress { get; set; }
            private TextView Address { get; set; }
            private TextView Phone { get; set; }
            private TextView Reference { get; set; }
            private TextView Email { get; set; }

            public ViewHolder(View view) : base(view)
            {
                InjectViews(view);
            }

            private void InjectViews(View view)
            {
                Location = view.FindViewById<TextView>(Resource.Id.txtLocation);
                LLAddress = view.FindViewById<LinearLayout>(Resource.Id.llAddress);
                Address = view.FindViewById<TextView>(Resource.Id.txtAddress);
                Phone = view.FindViewById<TextView>(Resource.Id.txtPhone);
                Reference = view.FindViewById<TextView>(Resource.Id.lblRef);
                Email = view.FindViewById<TextView>(Resource.Id.txtEmail);

                Location.SetFont((int)Core.Fonts.Bold);
                Address.SetFont((int)Core.Fonts.Regular);
                Phone.SetFont((int)Core.Fonts.Regular);
                Reference.SetFont((int)Core.Fonts.Regular);
                Email.SetFont((int)Core.Fonts.Regular);

                // A single effect instance is shared by all three touch targets of this holder.
                var eff = new ScaleTouchEffect();
                Email.WhenTouch(() =>
                    {
                        if (CrossMessaging.IsSupported)
                        {
                            // Nothing is sent when the record has no email. The message is only
                            // addressed to that one recipient, with no subject or body set.
                            if (!string.IsNullOrEmpty(Item.Email))
                            {
                                IEmailTask email = CrossMessaging.Current.EmailMessenger;
                                IEmailMessage emailMessage = new EmailMessageBuilder().To(Item.Email).Build();
                                email.SendEmail(emailMessage);
                            }
                        }
                    }, eff);

                Phone.WhenTouch(() =>
                    {
                        // The number dialled is the displayed Phone.Text rather than Item.Phone.
                        // Bind sets both from the same value.
                        if (CrossMessaging.IsSupported && CrossMessaging.Current.PhoneDialer.CanMakePhoneCall && !Phone.Text.IsNullOrEmpty())
                        {
                            IPhoneCallTask call = CrossMessaging.Current.PhoneDialer;
                            call.MakePhoneCall(Phone.Text);
                        }
                    }, eff);

                // Coordinates take priority over the address text. If Position is null and Address
                // is empty, the touch does nothing.
                LLAddress.WhenTouch(async () =>
                    {
                        if (CrossExternalMaps.IsSupported)
                        {
                            if (Item.Position != null)
                            {
                                await
                                    CrossExternalMaps.Current.NavigateTo(
                                        Item.Location,
                                        Item.Position.Latitude,
                                        Item.Position.Longitude);
                            }
                            else if (!string.IsNullOrEmpty(Item.Address))
                            {
                                // Only the label and the address string are given; the five
                                // remaining arguments are passed as empty strings.
                                await
                                    CrossExternalMaps.Current.NavigateTo(Item.Location, Item.Address, "", "", "", "", "");
                            }
                        }
                    }, eff);
            }

            /// <summary>
            /// Must run before any touch handler fires, because the handlers read Item.
            /// </summary>
            public void Bind(AssistanceCenter item)
            {
                Item = item;

                Location.Text = item.Location;
                Address.Text = item.Address;
                Phone.Text = item.Phone;
                Email.Text = item.Email;
                Reference.Text = item.Reference;

                // Visibility is set in both directions because a recycled holder that hid Email
                // for one record must show it again for the next. Address and Phone stay visible
                // even when empty.
                Email.Visibility = string.IsNullOrEmpty(item.Email) ? ViewStates.Gone : ViewStates.Visible;
                Reference.Visibility = string.IsNullOrEmpty(item.Reference) ? ViewStates.Gone : ViewStates.Visible;
            }
        }

        public override ViewHolder CreateHolder(ViewGroup parent, int viewType)
        {
            // Passing false means the view is not attached to the parent here; the RecyclerView
            // adds it itself.
            View v = LayoutInflater.FromContext(parent.Context).Inflate(Resource.Layout.RVItemAssistance, parent, false);
            return new ViewHolder(v);
        }

        public override void OnBindViewHolder(ViewHolder holder, int position)
        {
            holder.Bind(DataSource[position]);
        }

        /// <summary>
        /// Returns a new list copy of the given sequence.
        /// </summary>
        private IList<AssistanceCenter> Convert(IEnumerable<AssistanceCenter> dataSource)
        {
            return dataSource.ToList();
        }
    }
}
