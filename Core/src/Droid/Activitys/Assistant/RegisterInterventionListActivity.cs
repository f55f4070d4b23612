/*
 * Shows the interventions for one cover, picked by the code and name passed as intent extras, in a
 * RecyclerView, and lets the user swipe a row away to delete it after confirming.
 * SetupUserInterface builds an empty adapter, attaches the swipe handler, creates and registers
 * the view model, then loads the rows. SetLang refreshes the labels and reloads only once the view
 * model exists. _list mirrors the adapter's rows, so every removal or reinsert is applied to both
 * in the same position.
 */
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Support.V7.Widget.Helper;
using Android.Widget;
using Core.Model;
using Core.Screens;
using Core.ViewModels.Assistant;
using Droid.Activitys.Base;
using Droid.Adapters;

namespace Droid.Activitys.Assistant
{
    [Activity (Label = "RegisterInterventionListActivity")]            
	public class RegisterInterventionListActivity : BaseMenuActivity
	{
	    private RVInterventionAdapter _adapter;
	    /// <summary>
	    /// Holds the loaded rows in adapter order; swipe positions index into it.
	    /// </summary>
	    private List<Intervention> _list;
	    /// <summary>
	    /// Intent extra keys the caller sets; Code and Name read them again on each access.
	    /// </summary>
	    public const string CoverCodeExtra = "assistant_cover_code";
	    public const string CoverNameExtra = "assistant_cover_name";
	    
	    #region Injected View
	    
	    protected TextView CodeLabel { get; set; }
	    protected TextView CodeValue { get; set; }
	    protected TextView NameLabel { get; set; }
	    protected TextView NameValue { get; set; }
	    
	    protected RecyclerView Recycler { get; set; }

	    protected override void InjectViews ()
	    {
		    base.InjectViews ();
		    CodeLabel = FindViewById<TextView> (Resource.Id.code_body_label);
		    CodeValue = FindViewById<TextView> (Resource.Id.code_body_value);
		    NameLabel = FindViewById<TextView> (Resource.Id.name_body_label);
		    NameValue = FindViewById<TextView> (Resource.Id.name_body_value);
		    Recycler = FindViewById<RecyclerView> (Resource.Id.list_recycler);
	    }
	    #endregion
	    
	    private ViewInterventionsViewModel ViewModel { get; set; }
	    public string Code => Intent.GetStringExtra(CoverCodeExtra);
	    public string Name => Intent.GetStringExtra(CoverNameExtra);
	    
	    protected override void OnCreate(Bundle savedInstanceState)
	    {
		    base.OnCreate(savedInstanceState);
		    SetContentView(Resource.Layout.RegisterListBodyLayout);
	    }

	    protected override void SetupUserInterface()
	    {
		    base.SetupUserInterface();
		    
		    CodeValue.Text = Code;
		    NameValue.Text = Name;
		    
		    (Recycler.GetItemAnimator () as SimpleItemAnimator).SupportsChangeAnimations = false;
		    
		    // The adapter starts empty; rows arrive when LoadData completes.
		    _adapter = new RVInterventionAdapter (new List<Intervention> ());
		    Recycler.SetLayoutManager (new LinearLayoutManager (this));
		    Recycler.SetAdapter (_adapter);
		    
		    HandleDeleteRow();

		    ViewModel = new ViewInterventionsViewModel();
		    RegisterViewModel(ViewModel);
		    
		    LoadData();
	    }

	    protected override void SetLang()
	    {
		    base.SetLang();
		    
		    MenuTitle.Text = TViewInterventions.Title;
		    CodeLabel.Text = TViewInterventions.Code;
		    NameLabel.Text =  TViewInterventions.Name;
		    
		    // SetLang can be reached while ViewModel is still null, and LoadData would dereference
		    // it.
		    if (ViewModel == null) return;
		    LoadData();
	    }

	    protected override void SetupReactiveSubscriptions()
	    {
		    base.SetupReactiveSubscriptions();
	    }

	    /// <summary>
	    /// When GetInterventionList returns false, the adapter and _list keep their previous rows.
	    /// Otherwise the list is filtered by this cover's code and name.
	    /// </summary>
	    private async void LoadData()
	    {
			var hasProbe = await ViewModel.GetInterventionList ();
			if (hasProbe)
			{
				var listTruck = ViewModel.GetInterventionListForTruck(Code, Name);
				// _list gets its own copy of the same rows given to the adapter, so positions
				// match between them.
				_list = listTruck.ToList();
				_adapter.ClearAndReplace(listTruck);
			}
		}
		
		private void HandleDeleteRow()
		{
			var itemTouchHelper = SwipeToDeleteCallback.CreateAndAttachToRecyclerView(this, Recycler, position =>
			{
				// The item is captured before removal so the dialog handlers can delete it by Id
				// or reinsert it at the same position.
				var item = _list[position];
				
				// The row is removed before the user confirms, so a confirmed delete needs no
				// further UI update; the dialog can't be dismissed without an answer, so a removed
				// row is always deleted or restored.
				_adapter.RemoveAt(position);
				_list.RemoveAt(position);
				
				var dialog = new Android.Support.V7.App.AlertDialog.Builder (this)
					.SetTitle (TGeneral.Warning)
					.SetMessage (TViewInterventions.Delete)
					.SetCancelable (false)
					.SetPositiveButton (TGeneral.Ok, async (sender, e) => 
					{
						var response  = await ViewModel.DeleteIntervention (item.Id);
						// A failed delete puts the row back where it was, in both the adapter and
						// _list.
						if (!response)
						{
							_adapter.Add(item, position);
							_list.Insert(position, item);
						}
					})
					.SetNegativeButton (TGeneral.Cancel, (sender, e) => 
					{
						_adapter.Add(item, position);
						_list.Insert(position, item);
					})
					.Create ();
                
				dialog.Show ();
			});
		}
	}
}
