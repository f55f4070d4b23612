/*
 * Binds a list of pump setting view models to recycler rows and reports which row was tapped. The
 * adapter inflates one row layout per holder and feeds each holder's Selected stream into one
 * shared subject, so a caller gets a single stream of tapped positions from SelectedItem. Each
 * holder binds icon, name, value, validity and action flag one way from its view model. Validity
 * and the action flag both drive the text colours and the tinted action icon through
 * UpdateDrawables.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Android.Graphics;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Ralrarex.Droid.Utils;
using CORE.ViewModels;
using ReactiveUI;
using ReactiveUI.Android.Support;
using Splat;

namespace Droid.Adapter
{
    public class PumpSettingAdapter : ReactiveRecyclerViewAdapter<PumpSettingsViewModel>
    {
        /// <summary>
        /// Shared sink for every holder's selection; callers see it only through SelectedItem,
        /// which hides OnNext.
        /// </summary>
        readonly Subject<int> _selectedItem = new Subject<int>();

        public PumpSettingAdapter(IReadOnlyReactiveList<PumpSettingsViewModel> items) : base(items)
        {
        }

        public IObservable<int> SelectedItem => _selectedItem.AsObservable();

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var v = LayoutInflater.FromContext(parent.Context).Inflate(Resource.Layout.RowSettingItem, parent, false);

            var viewHolder = new ViewHolder(v);

            // Every new holder pushes into the same subject, so taps from all rows arrive on one
            // stream as adapter positions.
            viewHolder.Selected.Subscribe(_selectedItem);

            return viewHolder;
        }

        public class ViewHolder : ReactiveRecyclerViewViewHolder<PumpSettingsViewModel>
        {
            readonly ImageView _iconImageView;
            readonly TextView _titleTextView;
            readonly TextView _valueTextView;
            readonly ImageView _iconPumpSettingValue;

            private int _icon;
            /// <summary>
            /// Setting an unchanged resource id returns early, so the image is reloaded only when
            /// the bound icon really differs.
            /// </summary>
            int Icon
            {
                get => _icon;
                set
                {
                    if (_icon == value)
                    {
                        return;
                    }

                    _icon = value;
                    _iconImageView.SetImageResource(value);
                    this.RaiseAndSetIfChanged(ref _icon, value);
                }
            }


            private bool _isValid;
            /// <summary>
            /// Recolours both title and value with the view model's valid or invalid colour, then
            /// refreshes the action icon so its tint follows the same choice; it reads ViewModel,
            /// so a view model must be bound when the binding fires.
            /// </summary>
            bool ValueIsValid
            {
                get => _isValid;
                set
                {
                    _isValid = value;
                    var color = (value ? ViewModel.ValidColor : ViewModel.InvalidColor).ToNative();
                    _valueTextView.SetTextColor(color);
                    _titleTextView.SetTextColor(color);
                    UpdateDrawables();
                }
            }


            private bool _showAction;
            /// <summary>
            /// Toggles the action icon; a tint is applied only when the icon is shown.
            /// </summary>
            bool ShowAction
            {
                get => _showAction;
                set
                {
                    _showAction = value;
                    UpdateDrawables();
                }
            }

            public ViewHolder(View view) : base(view)
            {
                _iconImageView = view.FindViewById<ImageView>(Resource.Id.iconImageView);
                _titleTextView = view.FindViewById<TextView>(Resource.Id.titleTextView);
                _valueTextView = view.FindViewById<TextView>(Resource.Id.valueTextView);
                _iconPumpSettingValue = view.FindViewById<ImageView>(Resource.Id.iconPumpSettingValue);

                // Title uses the regular face and value the bold one; these ids are registered in
                // FontManager at start-up by InitFonts.
                _titleTextView.Typeface = FontManager.Get((int)CustomFonts.TstarProRegular);
                _valueTextView.Typeface = FontManager.Get((int)CustomFonts.TstarProBold);

                // Activates view models that support activation each time a new one is bound, and
                // deactivates the one bound before; null is skipped because holders start without
                // one.
                var activation = new SerialDisposable();
                this.WhenAnyValue(v => v.ViewModel)
                    .Where(vm => vm != null)
                    .Subscribe(vm =>
                    {
                        activation.Disposable = (vm as IActivatableViewModel)?.Activator.Activate();
                    });

                // The identity selector passes the drawable id unchanged to the Icon property,
                // which loads it into the image view.
                this.OneWayBind(ViewModel, vm => vm.Icon, v => v.Icon, icon => icon);
                this.OneWayBind(ViewModel, vm => vm.Name, v => v._titleTextView.Text);
                this.OneWayBind(ViewModel, vm => vm.Value, v => v._valueTextView.Text);
                this.OneWayBind(ViewModel, vm => vm.IsValid, v => v.ValueIsValid);
                this.OneWayBind(ViewModel, vm => vm.ShowAction, v => v.ShowAction);
                // ShowAction is still false here, so this call only hides the action icon and
                // never reads the not-yet-bound view model.
                UpdateDrawables();
            }


            /// <summary>
            /// Unless ShowAction is set, hides the icon with Invisible, which keeps its layout
            /// space; otherwise tints it by validity, e.g. IsValid false gives InvalidColor.
            /// </summary>
            private void UpdateDrawables()
            {
                if (!ShowAction)
                {
                    _iconPumpSettingValue.Visibility = ViewStates.Invisible;
                    return;
                }

                var color = (ValueIsValid ? ViewModel.ValidColor : ViewModel.InvalidColor).ToNative();

                _iconPumpSettingValue.SetColorFilter(color);
                _iconPumpSettingValue.Visibility = ViewStates.Visible;
            }
        }
    }
}
