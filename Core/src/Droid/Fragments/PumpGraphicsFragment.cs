/*
 * Shows a pump's performance chart (flow against head) in a Syncfusion SfChart, with four mode
 * buttons, a percentage slider and curve arrows that send mode commands to the connected device.
 * SetupUserInterface wires touch handlers and reads the lock state. SetupReactiveSubscription
 * re-attaches the chart view and subscribes to Listener streams: value text, the live working
 * point, the mode, motor speed and lock flags. A mode change from the device goes through
 * ChangeChartMode. That method either only re-highlights a curve or rebuilds the whole chart off a
 * short delay via GetSampleContent. User picks flow back through SetAndSendMode into
 * SendModeToDevice, while the shared curve indexes and _currentChartButton keep the controls, the
 * chart highlight and the device commands in step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Support.V4.Content;
using Android.Views;
using Android.Widget;
using Ralrarex.Droid.Utils;
using CORE;
using CORE.Extensions;
using CORE.Language;
using Screens = CORE.Language.Screens;
using CORE.Model;
using CoreBluetooth.Device;
using static CoreBluetooth.Device.ConnexionState;
using Droid.Extensions;
using I18NPortable;
using ReactiveUI;
using Java.Util;
using Splat;
using Color = Android.Graphics.Color;
using Com.Syncfusion.Charts;
using Com.Syncfusion.Charts.Enums;
using Java.Lang;

namespace Droid.Fragments
{
	public class PumpGraphicsFragment : PumpFragment
	{
		/// <summary>
		/// Cached path of a snapshot of rlFrameLayout, returned by GetReportWorkingPoint; cleared
		/// to null whenever the mode or view changes so a fresh snapshot is taken next time.
		/// </summary>
		string _workingPointImgPath;
		/// <summary>
		/// Mode category whose button is currently selected; gates the slider, arrows and chart
		/// selection handlers and picks the point and marker colour.
		/// </summary>
		PumpModeChartCategory _currentChartButton;

		/// <summary>
		/// Labels for the constant curves; _currentConstantCurve is a zero-based index into it, so
		/// "C5" is index 4 and the arrows keep the index within 0..8.
		/// </summary>
		private static string[] ConstantModesArray = { "C1", "C2", "C3", "C4", "C5", "C6", "C7", "C8", "C9" };

		/// <summary>
		/// Same scheme as the constant labels for proportional curves; _currentProportionalCurve is
		/// the zero-based index into this array.
		/// </summary>
		private static string[] ProportionalModesArray = { "P1", "P2", "P3", "P4", "P5", "P6", "P7", "P8", "P9" };

		const int Min = 1;
		/// <summary>
		/// Besides its name, Max is the 100 ms pause ChangeChartMode sleeps on a pool thread before
		/// building the chart.
		/// </summary>
		const int Max = 100;

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var view = inflater.Inflate(Resource.Layout.pump_graphic_fragment, container, false);
			return view;
		}

		/// <summary>
		/// Sets up views each time the fragment's view is created. The slider shows percent minus
		/// one because its progress starts at 0, so 50 % is progress 49. Tablets hide the bottom
		/// data strip.
		/// </summary>
		public override void SetupUserInterface()
		{
			base.SetupUserInterface();

			_workingPointImgPath = null;
			
			NoBleDialog.Visibility = ViewStates.Gone;
			if (IsTablet)
			{
				bottomData.Visibility = ViewStates.Gone;
				bottomLine.Visibility = ViewStates.Gone;
			}

			minmaxChartButton.OnTouch(() => SelectChartButton(PumpModeChartCategory.MinMax));
			constantChartButton.OnTouch(() => SelectChartButton(PumpModeChartCategory.Constant));
			proportionalChartButton.OnTouch(() => SelectChartButton(PumpModeChartCategory.Proportional));
			automaticChartButton.OnTouch(() => SelectChartButton(PumpModeChartCategory.Automatic));

			proportionalChartArrowLeft.OnTouch(OnProportionalChartArrowLeftClick);
			proportionalChartArrowRight.OnTouch(OnProportionalChartArrowRightClick);
			constantChartArrowLeft.OnTouch(OnConstantChartArrowLeftClick);
			constantChartArrowRight.OnTouch(OnConstantChartArrowRightClick);

			// Tapping the refresh image in the no-connection panel asks ConnexionState to connect
			// if it is not already connected.
			NoBleDialogRefreshImg.OnTouch(() => ConnexionState.ConnectToDeviceIfNotConnected());

			minmaxSlider.ProgressChanged += SeekBar_ProgressChanged;
			minmaxSlider.Progress = _currentMinMaxPercent - 1;
			minmaxSlider.StopTrackingTouch += SeekBar_StopTrackingTouch;

			SetUnitFromSettings();
			CheckRemoteControlAndPadlockState();

			#region DEBUG
			SetDebugWindow();

			#endregion

			// Labels are refreshed on each language change notification; the subscription is tied
			// to ViewDisposable so it ends with the view.
			LanguageManager.WhenLanguageChange.Subscribe(_ =>
			{
				SetLanguage();
			}).DisposeWith(ViewDisposable);
		}

		/// <summary>
		/// Writes the localized captions of the four mode buttons and the no-connection panel.
		/// </summary>
		private void SetLanguage()
		{
			minmaxChartButtonText.Text = Screens.TGraph.MinMax;
			constantChartButtonText.Text = Screens.TGraph.Constant;
			proportionalChartButtonText.Text = Screens.TGraph.Prop;
			automaticChartButtonText.Text = Screens.TGraph.Auto;
			NoBleDialogTitle.Text = THome.NoBtTitle;
			NoBleDialogMessage.Text = THome.NoBtMsg;
		}

		/// <summary>
		/// Re-attaches a chart kept from an earlier view before subscribing, so a reused chart
		/// shows at once. Each subscription is added to disp and ends with it.
		/// </summary>
		public override void SetupReactiveSubscription(System.Reactive.Disposables.CompositeDisposable disp)
		{
			base.SetupReactiveSubscription(disp);

			SetupChartView();

			// The no-connection panel is shown exactly while the listener reports no connection.
			Listener
				.IsConnected
				.WhenUpdated
				.Subscribe(isConnected =>
				{
					NoBleDialog.Visibility = isConnected ? ViewStates.Gone : ViewStates.Visible;
				})
				.DisposeWith(disp);

			Listener
				.Model
				.WhenUpdated
				.Subscribe((args) =>
				{
					IsChartReady = true;
					// A new model brings its own curves, so the chart is rebuilt.
					ChangeChartMode(ChartType, true);
				})
				.DisposeWith(disp);

			//Flow
			Device.Listener
				.Flow
				.WhenUpdated
				.Subscribe(value =>
				{
					// A new flow or head value updates its text and moves the working point on the
					// chart.
					txtVolume.Text = value;
					ResetChartPointPosition();
				})
				.DisposeWith(disp);

			//Head
			Device.Listener
				.Head
				.WhenUpdated
				.Subscribe(value =>
				{
					txtPressure.Text = value;
					ResetChartPointPosition();
				})
				.DisposeWith(disp);

			//Power
			Device.Listener
				.Power
				.WhenUpdated
				.Subscribe(value =>
				{
					txtPower.Text = value;
				})
				.DisposeWith(disp);

			//Rotation
			Device.Listener
				.Rotation
				.WhenUpdated
				.Subscribe(value =>
				{
					txtRotation.Text = value;
				})
				.DisposeWith(disp);

			//OpMode
			Device.Listener
				.Mode
				.WhenUpdated
				.Subscribe(this.ChangeChart)
				.DisposeWith(disp);

			//MinMaxSlider
			Device.Listener
				.MotorSpeed.WhenUpdated.Subscribe(motorSpeed =>
				{
					// Setting Progress also raises ProgressChanged, which refreshes the percent
					// text when MinMax is the current mode.
					_currentMinMaxPercent = motorSpeed;
					RunOnUiThread(() => { minmaxSlider.Progress = _currentMinMaxPercent - 1; });
				}).DisposeWith(disp);

			//RControl
			Device.Listener
				.IsRemoteControlled
				.WhenUpdated
				.Subscribe(on =>
				{
					this.CheckRemoteControlAndPadlockState();
				})
				.DisposeWith(disp);

			//PadLock
			Device.Listener
				.IsPadlockOn
				.WhenUpdated
				.Subscribe(on =>
				{
					this.CheckRemoteControlAndPadlockState();
				})
				.DisposeWith(disp);
		}

		/// <summary>
		/// Adds a "Point" series holding the device's current flow and head to Chart.Plot, then
		/// copies Chart.Plot.Point into a new data source for the bubble series. Before any chart
		/// has been built, point is null and only the plot is updated. The marker colour is
		/// re-evaluated afterwards because the red-line flag may have changed.
		/// </summary>
		private void ResetChartPointPosition()
		{
			var lx = new List<double> { Device.Info.Flow.Value };
			var ly = new List<double> { Device.Info.Head.Value };

			var s = new Series(lx, ly, "Point");

			Chart.Plot.AddSeries(s, Series.Type.Point);
			var lpt = new ObservableArrayList();

			for (var i = 0; i < Chart.Plot.Point.X.Count; i++)
			{
				lpt.Add(new ChartDataPoint(Chart.Plot.Point.X[i], Chart.Plot.Point.Y[i], 0));
			}

			if (point == null)
			{
				return;
			}

			point.DataSource = lpt;
			SetPointColor();
		}

		public override void OnDestroyView()
		{
			// The snapshot is taken before base teardown while the layout is still drawable. The
			// chart view is then detached from its parent so the kept chartView can be added to
			// the next view's frameLayout by SetupChartView.
			_workingPointImgPath = rlFrameLayout.GetBitmap();
			base.OnDestroyView();

			if (chartView?.Parent is ViewGroup parent)
			{
				parent.RemoveView(chartView);
			}
		}

		/// <summary>
		/// The command is sent only when the finger lifts, not on every progress step while
		/// dragging.
		/// </summary>
		void SeekBar_StopTrackingTouch(object sender, SeekBar.StopTrackingTouchEventArgs e)
		{
			SetAndSendMode(PumpModeChartCategory.MinMax);
		}

		/// <summary>
		/// Progress is zero-based, so progress 0 shows "1 %" and progress 99 shows "100 %"; changes
		/// are ignored unless MinMax is the selected mode.
		/// </summary>
		void SeekBar_ProgressChanged(object sender, SeekBar.ProgressChangedEventArgs e)
		{
			if (_currentChartButton != PumpModeChartCategory.MinMax)
			{
				return;
			}

			_currentMinMaxPercent = e.Progress + 1;
			minmaxSliderText.Text = _currentMinMaxPercent + " %";
		}

		/// <summary>
		/// Arrow handlers act only in their own mode and stop at the array ends: the left arrow
		/// does nothing at index 0 and the right arrow does nothing at index 8. Otherwise they step
		/// the index and send the new curve.
		/// </summary>
		void OnProportionalChartArrowLeftClick()
		{
			if (_currentChartButton != PumpModeChartCategory.Proportional)
			{
				return;
			}

			if (_currentProportionalCurve <= 0)
			{ return; }

			_currentProportionalCurve--;
			SetAndSendMode(PumpModeChartCategory.Proportional);
		}

		void OnProportionalChartArrowRightClick()
		{
			if (_currentChartButton != PumpModeChartCategory.Proportional)
			{
				return;
			}

			if (_currentProportionalCurve >= ProportionalModesArray.Length - 1)
			{ return; }

			_currentProportionalCurve++;
			SetAndSendMode(PumpModeChartCategory.Proportional);
		}

		void OnConstantChartArrowLeftClick()
		{
			if (_currentChartButton != PumpModeChartCategory.Constant)
			{
				return;
			}

			if (_currentConstantCurve <= 0)
			{ return; }

			_currentConstantCurve--;
			SetAndSendMode(PumpModeChartCategory.Constant);
		}

		void OnConstantChartArrowRightClick()
		{
			if (_currentChartButton != PumpModeChartCategory.Constant)
			{
				return;
			}

			if (_currentConstantCurve >= ConstantModesArray.Length - 1)
			{ return; }

			_currentConstantCurve++;
			SetAndSendMode(PumpModeChartCategory.Constant);
		}

		/// <summary>
		/// The controls are locked when the device is remote controlled or its padlock is on.
		/// Locked controls are dimmed to half alpha and disabled; unlocked ones are restored to
		/// full alpha and enabled. SetSliderState runs first so the right control panel is shown or
		/// hidden.
		/// </summary>
		void CheckRemoteControlAndPadlockState()
		{
			this.SetSliderState();

			var locked = Device.Info.IsRemoteControlled || Device.Info.IsPadlockOn;
			if (!locked)
			{
				chartControlsView.Alpha = 1.0f;
				minmaxChartButton.Alpha = 1.0f;
				constantChartButton.Alpha = 1.0f;
				proportionalChartButton.Alpha = 1.0f;
				automaticChartButton.Alpha = 1.0f;

				minmaxChartButton.Enabled = true;
				constantChartButton.Enabled = true;
				proportionalChartButton.Enabled = true;
				automaticChartButton.Enabled = true;
				minmaxSlider.Enabled = true;
				constantChartArrowLeft.Enabled = true;
				constantChartArrowRight.Enabled = true;
				proportionalChartArrowLeft.Enabled = true;
				proportionalChartArrowRight.Enabled = true;

				return;
			}

			chartControlsView.Alpha = 0.5f;
			minmaxChartButton.Alpha = 0.5f;
			constantChartButton.Alpha = 0.5f;
			proportionalChartButton.Alpha = 0.5f;
			automaticChartButton.Alpha = 0.5f;

			minmaxChartButton.Enabled = false;
			constantChartButton.Enabled = false;
			proportionalChartButton.Enabled = false;
			automaticChartButton.Enabled = false;
			minmaxSlider.Enabled = false;
			constantChartArrowLeft.Enabled = false;
			constantChartArrowRight.Enabled = false;
			proportionalChartArrowLeft.Enabled = false;
			proportionalChartArrowRight.Enabled = false;
		}

		/// <summary>
		/// Updates the visible value for the given mode and then sends it. Example:
		/// _currentConstantCurve 2 shows "C3" and sends constant curve index 2.
		/// </summary>
		void SetAndSendMode(PumpModeChartCategory type)
		{
			switch (type)
			{
				case PumpModeChartCategory.MinMax:
					minmaxSliderText.Text = _currentMinMaxPercent + " %";
					SendModeToDevice(PumpModeChartCategory.MinMax, _currentMinMaxPercent);
					break;
				case PumpModeChartCategory.Constant:
					constantArrowsValue.Text = ConstantModesArray[_currentConstantCurve];
					SendModeToDevice(PumpModeChartCategory.Constant, _currentConstantCurve);
					break;
				case PumpModeChartCategory.Proportional:
					proportionalArrowsValue.Text = ProportionalModesArray[_currentProportionalCurve];
					SendModeToDevice(PumpModeChartCategory.Proportional, _currentProportionalCurve);
					break;
				case PumpModeChartCategory.Automatic:
					SendModeToDevice(PumpModeChartCategory.Automatic, _currentAutomaticCurve);
					break;
			}
		}

		/// <summary>
		/// Fire-and-forget: callers do not wait for the device command. When the device is not
		/// started, the loading view is hidden and a toast is shown instead. The values sent are
		/// read from the current fields for each mode, and an unknown category disables the mode.
		/// </summary>
		async void SendModeToDevice(PumpModeChartCategory btn, int mode)
		{
			if (!Device.IsStarted)
			{
				HideLoading();
				ShowToast(CORE.TPump.DevNotCon);
				return;
			}

			switch (btn)
			{
				case PumpModeChartCategory.MinMax:
					await Device.SetModeMinMax(_currentMinMaxPercent);
					break;
				case PumpModeChartCategory.Constant:
					await Device.SetModeConstant(_currentConstantCurve);
					break;
				case PumpModeChartCategory.Proportional:
					await Device.SetModeProportional(_currentProportionalCurve);
					break;
				case PumpModeChartCategory.Automatic:
					await Device.SetModeAutomatic();
					break;
				default:
					await Device.SetModeDisable();
					break;
			}
		}

		/// <summary>
		/// Moves the selection highlight from the previous button to the new one and shows the
		/// matching controls. With pressOnly true, only the UI changes; ChangeChartMode uses that
		/// to reflect a mode the device already reports without echoing it back. Any exception is
		/// logged, not thrown.
		/// </summary>
		void SelectChartButton(PumpModeChartCategory button, bool pressOnly = false)
		{
			// Invalidates the cached snapshot because the chart is about to change.
			_workingPointImgPath = null;

			try
			{
				DeselectChartButton(_currentChartButton);

				_currentChartButton = button;

				//Slider
				this.SetSliderState();

				switch (button)
				{
					case PumpModeChartCategory.MinMax:
						if (!pressOnly)
						{ SendModeToDevice(PumpModeChartCategory.MinMax, _currentMinMaxPercent); }
						minmaxChartButtonText.Selected = true;
						break;
					case PumpModeChartCategory.Constant:
						if (!pressOnly)
						{ SendModeToDevice(PumpModeChartCategory.Constant, _currentConstantCurve); }
						constantChartButtonText.Selected = true;
						break;
					case PumpModeChartCategory.Proportional:
						if (!pressOnly)
						{ SendModeToDevice(PumpModeChartCategory.Proportional, _currentProportionalCurve); }
						proportionalChartButtonText.Selected = true;
						break;
					case PumpModeChartCategory.Automatic:
						if (!pressOnly)
						{ SendModeToDevice(PumpModeChartCategory.Automatic, _currentAutomaticCurve); }
						automaticChartButtonText.Selected = true;
						break;
				}
			}
			catch (System.Exception exception)
			{
				DeviceLog.Log(exception);
			}
		}

		/// <summary>
		/// Shows the slider for MinMax, the orange arrows for Constant and the green arrows for
		/// Proportional. The whole control area is hidden for Automatic, any other value, and while
		/// remote controlled. Hidden uses Invisible, so the area keeps its layout space.
		/// </summary>
		void SetSliderState()
		{
			try
			{
				if (Device.Info.IsRemoteControlled)
				{
					chartControlsView.Visibility = ViewStates.Invisible;
					return;
				}

				switch (_currentChartButton)
				{
					case PumpModeChartCategory.MinMax:
						minmaxSliderText.Text = _currentMinMaxPercent + "%";
						chartControlsView.Visibility = ViewStates.Visible;
						llArrowGreen.Visibility = ViewStates.Gone;
						llArrowOrange.Visibility = ViewStates.Gone;
						llSlider.Visibility = ViewStates.Visible;
						break;
					case PumpModeChartCategory.Constant:
						constantArrowsValue.Text = ConstantModesArray[_currentConstantCurve];
						chartControlsView.Visibility = ViewStates.Visible;
						llArrowGreen.Visibility = ViewStates.Gone;
						llArrowOrange.Visibility = ViewStates.Visible;
						llSlider.Visibility = ViewStates.Gone;
						break;
					case PumpModeChartCategory.Proportional:
						proportionalArrowsValue.Text = ProportionalModesArray[_currentProportionalCurve];
						chartControlsView.Visibility = ViewStates.Visible;
						llArrowGreen.Visibility = ViewStates.Visible;
						llArrowOrange.Visibility = ViewStates.Gone;
						llSlider.Visibility = ViewStates.Gone;
						break;
					case PumpModeChartCategory.Automatic:
					default:
						chartControlsView.Visibility = ViewStates.Invisible;
						break;
				}
			}
			catch (System.Exception exception)
			{
				DeviceLog.Log(exception);
			}
		}

		void DeselectChartButton(PumpModeChartCategory button)
		{
			switch (button)
			{
				case PumpModeChartCategory.MinMax:
					minmaxChartButtonText.Selected = false;
					break;
				case PumpModeChartCategory.Constant:
					constantChartButtonText.Selected = false;
					break;
				case PumpModeChartCategory.Proportional:
					proportionalChartButtonText.Selected = false;
					break;
				case PumpModeChartCategory.Automatic:
					automaticChartButtonText.Selected = false;
					break;
			}
		}

		/// <summary>
		/// Writes the axis captions with the current units, refreshes the flow and head text, adds
		/// the current point to the plot, and forces a full chart rebuild with the last ChartType
		/// so curves and axes are redrawn in the current units.
		/// </summary>
		public void SetUnitFromSettings()
		{
			xLabel.TextFormatted = ("Q(" + Flow.Unit + ")").Sup_NR();
			yLabel.TextFormatted = ("H(" + Head.Unit + ")").Sup_NR();

			txtVolume.Text = CoreBluetooth.Device.ConnexionState.Device.Info.Flow.ToString();
			txtPressure.Text = CoreBluetooth.Device.ConnexionState.Device.Info.Head.ToString();

			txtVolume.Text = CoreBluetooth.Device.ConnexionState.Device.Info.Flow.ToString();
			txtPressure.Text = CoreBluetooth.Device.ConnexionState.Device.Info.Head.ToString();

			var lx = new List<double> { CoreBluetooth.Device.ConnexionState.Device.Info.Flow.Value };
			var ly = new List<double> { CoreBluetooth.Device.ConnexionState.Device.Info.Head.Value };

			var s = new Series(lx, ly, "Point");

			Chart.Plot.AddSeries(s, Series.Type.Point);

			this.ChangeChartMode(ChartType, true);
		}

		#region DEBUG
		/// <summary>
		/// Set to true when a model update arrives.
		/// </summary>
		public bool IsChartReady
		{ get; set; }

		/// <summary>
		/// Last chart type passed to ChangeChartMode; reused when a rebuild is forced by a model or
		/// unit change.
		/// </summary>
		public PumpModeChartType ChartType
		{ get; set; }

		void SetDebugWindow()
		{
			debugWindow.Visibility = ViewStates.Gone;
		}

		/// <summary>
		/// Appends one line to the debug text when that view exists.
		/// </summary>
		void UpdateDebugWindow(string msg)
		{
			if (debugText != null)
			{
				debugText.Text += System.Environment.NewLine + msg;
			}
		}

		/// <summary>
		/// Localized name of the current mode, or "--" when no known mode is selected.
		/// </summary>
		string GetOpMode()
		{
			switch (_currentChartButton)
			{
				case PumpModeChartCategory.MinMax:
					return THome.M_MinMax;
				case PumpModeChartCategory.Constant:
					return THome.M_Constant;
				case PumpModeChartCategory.Proportional:
					return THome.M_Proportional;
				case PumpModeChartCategory.Automatic:
					return THome.M_Automatic;
				default:
					return "--";
			}
		}
		#endregion

		/// <summary>
		/// Returns the cached snapshot if one exists, otherwise renders rlFrameLayout now.
		/// </summary>
		public string GetReportWorkingPoint()
		{
			return _workingPointImgPath ?? rlFrameLayout.GetBitmap();
		}

		/// <summary>
		/// Adds the chart to frameLayout only when it has no parent, so calling this again with an
		/// attached chart does nothing.
		/// </summary>
		void SetupChartView()
		{
			if (chartView == null)
			{
				return;
			}

			if (chartView.Parent == null)
			{
				frameLayout.AddView(chartView);
			}
		}

		/// <summary>
		/// Converts each plot point with Flow.FromLH and Head.FromMCA into chart data points; X and
		/// Y are read by the same index, so Y needs at least as many values as X.
		/// </summary>
		public static Java.Util.ArrayList GetSplineData(Series s)
		{
			var list = new ArrayList();
			for (var i = 0; i < s.X.Count; i++)
			{
				var x =  Flow.FromLH(s.X[i]).Value;
				var y =  Head.FromMCA(s.Y[i]).Value;
				list.Add(new ChartDataPoint(x, y));
			}

			return list;
		}

		/// <summary>
		/// Category the chart was last built for; ChangeChartMode compares against it to skip a
		/// rebuild.
		/// </summary>
		public PumpModeChartCategory OldMode { get; set; }

		public void ChangeChart(PumpModeChartType type)
		{
			ChangeChartMode(type);
		}

		/// <summary>
		/// Maps the chart type to its category and selects that button without sending. If the
		/// category is unchanged and no rebuild is forced, only the highlighted curve changes.
		/// Otherwise it records the category, shows the loading view, and on a pool thread waits
		/// 100 ms before returning to the UI thread. There it builds the chart with
		/// GetSampleContent, attaches it and hides the loading view.
		/// </summary>
		void ChangeChartMode(PumpModeChartType type, bool force_recreate = false)
		{
			Console.WriteLine($@"ChartType:{type} {type.ToString()}");

			try
			{
				var newChartBtn = type.GetChart();

				this.SelectChartButton(newChartBtn, true);

				ChartType = type;

				if (!force_recreate && OldMode == newChartBtn)
				{
					SelectLine(type);
					return;
				}


				OldMode = newChartBtn;
				//progressdialog
				RunOnUiThread(() =>
				{
					loading_ll.Visibility = ViewStates.Visible;
				});

				System.Threading.ThreadPool.QueueUserWorkItem(async (a) =>
				 {
					 try
					 {
						 System.Threading.Thread.Sleep(Max);
						 RunOnUiThread(async () =>
						 {
							 var chart = await GetSampleContent(type);

							 this.chartView = chart;
							 this.SetupChartView();
							 loading_ll.Visibility = ViewStates.Gone;
						 });
					 }
					 catch (System.Exception exception)
					 {
						 DeviceLog.Log(exception);
					 }
				 });
			}
			catch (System.Exception exception)
			{
				DeviceLog.Log(exception);
			}
		}

		/// <summary>
		/// Finds the line series whose label has pos as its second character. Example: "P3" matches
		/// pos 3. Only that single character is read, so labels are expected to follow the pattern
		/// of one letter and one digit. Returns null when nothing matches.
		/// </summary>
		LineSeries GetSeries(int pos)
		{
			foreach (LineSeries ls in sfChartSeries)
			{
				var name = ls.Label;

				if (int.TryParse(name[1].ToString(), out var value))
				{
					if (value == pos)
					{
						return ls;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Highlights the curve for the type's selected position on the existing chart without
		/// rebuilding it. For Constant and Proportional, the arrow index becomes pos minus one. If
		/// no curve matches or it is already highlighted, the previous highlight is kept. Otherwise
		/// the new curve gets stroke 4 and the old one goes back to 1. MinMax has no curves to
		/// pick.
		/// </summary>
		void SelectLine(PumpModeChartType type)
		{
			var oldSelectedSeries = selectedSeries;

			var pos = type.GetSelectedCurve();
			switch (_currentChartButton)
			{
				case PumpModeChartCategory.MinMax:
					return;
				case PumpModeChartCategory.Proportional:
					{
						selectedSeries = GetSeries(pos);
						if (selectedSeries != null)
						{
							_currentProportionalCurve = pos - 1;
							proportionalArrowsValue.Text = ProportionalModesArray[_currentProportionalCurve];
						}
					}
					break;
				case PumpModeChartCategory.Constant:
					{
						selectedSeries = GetSeries(pos);
						if (selectedSeries != null)
						{
							_currentConstantCurve = pos - 1;
							constantArrowsValue.Text = ConstantModesArray[_currentConstantCurve];
						}
					}
					break;
				case PumpModeChartCategory.Automatic:
					{
						selectedSeries = GetSeries(pos);

					}
					break;
			}
			if (selectedSeries == null || selectedSeries == oldSelectedSeries)
			{
				selectedSeries = oldSelectedSeries;
				return;
			}

			selectedSeries.StrokeWidth = 4f;
			if (oldSelectedSeries != null)
			{
				oldSelectedSeries.StrokeWidth = 1f;
			}
		}

		/// <summary>
		/// Line series of the current chart, searched by GetSeries.
		/// </summary>
		List<LineSeries> sfChartSeries;
		/// <summary>
		/// Chart view kept across view recreation; OnDestroyView detaches it and SetupChartView
		/// re-adds it.
		/// </summary>
		View chartView;
		/// <summary>
		/// Bubble series showing the live working point; null until the first chart build.
		/// </summary>
		BubbleSeries point;
		/// <summary>
		/// Curve currently drawn with the thick stroke.
		/// </summary>
		ChartSeries selectedSeries;

		TextView txtVolume;
		TextView txtPressure;
		LinearLayout lyRoatation;
		TextView txtPower;
		TextView txtRotation;
		FrameLayout frameLayout;
		View rlFrameLayout;
		LinearLayout loading_ll;
		SeekBar minmaxSlider;
		TextView minmaxSliderText;
		TextView xLabel;
		VerticalTextView yLabel;
		View chartControlsView;
		LinearLayout llSlider;
		LinearLayout llArrowGreen;
		ImageView proportionalChartArrowLeft;
		ImageView proportionalChartArrowRight;
		TextView proportionalArrowsValue;
		LinearLayout llArrowOrange;
		ImageView constantChartArrowLeft;
		ImageView constantChartArrowRight;
		TextView constantArrowsValue;
		LinearLayout minmaxChartButton;
		LinearLayout constantChartButton;
		LinearLayout proportionalChartButton;
		LinearLayout automaticChartButton;
		TopbarButton minmaxChartButtonText;
		TopbarButton constantChartButtonText;
		TopbarButton proportionalChartButtonText;
		TopbarButton automaticChartButtonText;
		ScrollView debugWindow;
		TextView debugText;
		View bottomData;
		View bottomLine;
		LinearLayout NoBleDialog;
		ImageView NoBleDialogRefreshImg;
		TextView NoBleDialogTitle;
		TextView NoBleDialogMessage;

		/// <summary>
		/// Builds an empty chart with a grey background, a hidden bottom legend, numeric axes with
		/// 12-point labels, and the selection handler. It also writes the axis captions with the
		/// current units. Errors are logged and the chart is returned anyway.
		/// </summary>
		SfChart CreateSfChart()
		{
			var chart = new SfChart(Context);

			try
			{
				chart.SetBackgroundColor(ContextCompat.GetColor(Context, Resource.Color.Gray_100).ToColor());
				chart.Legend.DockPosition = ChartDock.Bottom;
				chart.Legend.Visibility = Com.Syncfusion.Charts.Enums.Visibility.Gone;
				chart.Legend.ToggleSeriesVisibility = true;

				chart.SelectionChanged += OnSelectionChanged;

				var xAxis = new NumericalAxis
				{
					LabelStyle =
					{
						TextSize = 12f,
					},
				};
				chart.PrimaryAxis = xAxis;

				xLabel.TextFormatted = ("Q(" + Flow.Unit + ")").Sup_NR();


				var yAxis = new NumericalAxis
				{
					LabelStyle =
					{
						TextSize = 12f,
					},
				};

				yAxis.RangePadding = NumericalPadding.Round;
				chart.SecondaryAxis = yAxis;

				yLabel.TextFormatted = ("H(" + Head.Unit + ")").Sup_NR();
			}
			catch (System.Exception exception)
			{
				DeviceLog.Log(exception);
			}

			return chart;
		}


		/// <summary>
		/// Turns a tap on a curve into a mode command. Taps are ignored in Automatic and MinMax,
		/// and while remote controlled or padlocked. A label such as "C5" gives curve index 4, and
		/// it is sent only when its letter matches the current mode.
		/// </summary>
		void OnSelectionChanged(object s, SfChart.SelectionChangedEventArgs e)
		{
			if (_currentChartButton == PumpModeChartCategory.Automatic
				|| _currentChartButton == PumpModeChartCategory.MinMax)
			{ return; }

			if (Device.Info.IsRemoteControlled)
			{ return; }

			if (Device.Info.IsPadlockOn)
			{ return; }

			var oldSelectedSeries = selectedSeries;

			selectedSeries = e.P1.SelectedSeries;

			// On no selection, the same curve, or a label without a digit, the previous selection
			// is restored and nothing is sent.
			if (selectedSeries == null || selectedSeries == oldSelectedSeries)
			{
				selectedSeries = oldSelectedSeries;
				return;
			}

			var name = selectedSeries.Label;

			if (!int.TryParse(name[1].ToString(), out var value))
			{
				selectedSeries = oldSelectedSeries;
				return;
			}

			value--;

			if (_currentChartButton == PumpModeChartCategory.Proportional && name[0] == 'P')
			{
				_currentProportionalCurve = value;
				SetAndSendMode(PumpModeChartCategory.Proportional);
			}

			if (_currentChartButton == PumpModeChartCategory.Constant && name[0] == 'C')
			{
				_currentConstantCurve = value;
				SetAndSendMode(PumpModeChartCategory.Constant);
			}

			selectedSeries.StrokeWidth = 4f;
			if (oldSelectedSeries != null)
			{
				oldSelectedSeries.StrokeWidth = 1f;
			}
		}

		/// <summary>
		/// Marker colour per mode; any other value falls back to blue like MinMax.
		/// </summary>
		Color GetColorForBtn(PumpModeChartCategory btn)
		{
			switch (btn)
			{
				case PumpModeChartCategory.MinMax:
					return Colors.BlueGradientCenter.ToNative();
				case PumpModeChartCategory.Automatic:
					return Colors.PurpleGradientCenter.ToNative();
				case PumpModeChartCategory.Constant:
					return Colors.OrangeGradientCenter.ToNative();
				case PumpModeChartCategory.Proportional:
					return Colors.GreenGradientCenter.ToNative();
				default:
					return Colors.BlueGradientCenter.ToNative();
			}
		}

		/// <summary>
		/// Reuses the current SfChart if there is one, clears its series and reloads the plot for
		/// the device's model. HighlightStaticCurve gives the curve number to highlight. Axis
		/// limits are then computed from the curves, and the background, curve lines and working
		/// point are added in that order. Errors are logged and the chart is still returned.
		/// </summary>
		async Task<View> GetSampleContent(PumpModeChartType type)
		{
			var chart = chartView as SfChart ?? CreateSfChart();

			if (chart == null)
			{
				return null;
			}

			try
			{
				chart.Series.Clear();

				await Chart.InitGraph(CoreBluetooth.Device.ConnexionState.Device.Info.Model);

				var pos = Chart.HighlightStaticCurve(type);

				Plot plot = Chart.Plot;

				double xMax = 0;
				double yMax = 0;

				// Axis maxima start from the largest X and Y over all curves, or 0 when there are
				// none. MinMaxMCIIa also takes the Max curve into account.
				if (plot.SeriesList.Count > 0)
				{
					xMax = plot.SeriesList.Max(arg => arg.X.Max());
					yMax = plot.SeriesList.Max(arg => arg.Y.Max());
				}

				if (type == PumpModeChartType.MinMaxMCIIa)
				{
					var localMaxX = plot.Max.X.Max();
					if (xMax < localMaxX)
					{
						xMax = localMaxX;
					}

					var localMaxY = plot.Max.Y.Max();
					if (yMax < localMaxY)
					{
						yMax = localMaxY;
					}
				}


				// The plot's own limit wins when the curves stay below it; otherwise 10 % headroom
				// is added. Example: curves reaching 80 with XMax 100 give 100, while curves
				// reaching 120 give 132.
				if (xMax < plot.XMax)
				{
					xMax = plot.XMax;
				}
				else
				{ xMax *= 1.1; }

				if (yMax < plot.YMax)
				{
					yMax = plot.YMax;
				}
				else
				{ yMax *= 1.1; }

				// Limits are converted into display units like the data points. The axis interval
				// is the maximum divided by six, truncated to a whole number, so 132 gives steps
				// of 22.
				xMax = Flow.FromLH(xMax).Value;
				yMax = Head.FromMCA(yMax).Value;

				var xMin = Flow.FromLH(plot.XMin).Value;
				var yMin = Head.FromMCA(plot.YMin).Value;

				(chart.PrimaryAxis as NumericalAxis).Minimum = xMin;
				(chart.PrimaryAxis as NumericalAxis).Maximum = xMax;
				(chart.PrimaryAxis as NumericalAxis).Interval = (int)(xMax / 6d);

				(chart.SecondaryAxis as NumericalAxis).Minimum = yMin;
				(chart.SecondaryAxis as NumericalAxis).Maximum = yMax;
				(chart.SecondaryAxis as NumericalAxis).Interval = (int)(yMax / 6d);

				var s = plot.SeriesList;
				sfChartSeries = new List<LineSeries>();
				// MinMaxMCIIa fills the band between its Min and Max curves instead of using a
				// single background curve.
				if (type == PumpModeChartType.MinMaxMCIIa)
				{
					chart.Series.Add(this.GetSplineAreaSeries(plot.Min, plot.Max));
				}
				else if (s.Count > 0)
				{
					// The last series in the list is taken as the outer curve, and it is drawn as
					// the shaded background.
					chart.Series.Add(this.GetSplineBgSeries(s[s.Count - 1]));
				}
				// A curve whose label digit equals the highlighted position is drawn thick, and
				// the matching arrow index and text are set. Example: "P2" sets proportional index
				// 1.
				foreach (Series t in s)
				{
					LineSeries series = this.GetSplineSeries(t);
					if (int.TryParse(series.Label[1].ToString(), out var value))
					{
						if (value == pos)
						{
							value--;

							selectedSeries = series;
							selectedSeries.StrokeWidth = 4f;
							if (_currentChartButton == PumpModeChartCategory.Proportional)
							{
								_currentProportionalCurve = value;
								proportionalArrowsValue.Text = ProportionalModesArray[_currentProportionalCurve];
							}
							if (_currentChartButton == PumpModeChartCategory.Constant)
							{
								_currentConstantCurve = value;
								constantArrowsValue.Text = ConstantModesArray[_currentConstantCurve];
							}

						}
					}
					chart.Series.Add(series);
					sfChartSeries.Add(series);
				}

				// The previous point's data source is carried into the new bubble series, so the
				// last live working point survives the rebuild.
				IIterable saved = null;
				if (point != null)
				{
					saved = point.DataSource;
				}

				point = this.GetBubbleSeries(plot.Point);
				chart.Series.Add(point);

				if (saved != null)
				{
					point.DataSource = saved;
				}

				SetPointColor();
			}
			catch (System.Exception exception)
			{
				DeviceLog.Log(exception);
			}

			return chart;
		}

		/// <summary>
		/// Builds a filled band across as many points as the longer of the two curves, using the X
		/// values of that longer curve. Where one curve has fewer Y values, the missing ones are
		/// taken as 0. The upper edge comes from max and the lower edge from min.
		/// </summary>
		RangeAreaSeries GetSplineAreaSeries(Series min, Series max)
		{
			var list = new ArrayList();

			var g = min.X.Count > max.X.Count ? min : max;

			for (var i = 0; i < g.X.Count; i++)
			{
				var x = Flow.FromLH(g.X[i]).Value;
				var y1 = Head.FromMCA(max.Y.Count > i ? max.Y[i] : 0).Value;
				var y2 = Head.FromMCA(min.Y.Count > i ? min.Y[i] : 0).Value;
				list.Add(new ChartDataPoint(x, y1, y2));
			}

			var result = new RangeAreaSeries
			{
				Label = min.Name + "-" + max.Name,
				LegendIcon = ChartLegendIcon.Rectangle,
				TooltipEnabled = false,
				AnimationEnabled = false,
				StrokeWidth = 1f,
				Color = min.FillColor.ToNative(),
				StrokeColor = min.COLOR.ToNative(),
				DataMarker =
				{
					ShowMarker = false
				},
				DataSource = list
			};

			return result;
		}

		/// <summary>
		/// Area under the given curve, drawn with its fill colour and no outline as the chart
		/// background; missing Y values are taken as 0.
		/// </summary>
		AreaSeries GetSplineBgSeries(Series max)
		{
			var list = new ArrayList();
			for (var i = 0; i < max.X.Count; i++)
			{
				var x = Flow.FromLH(max.X[i]).Value;
				var y = Head.FromMCA(max.Y.Count > i ? max.Y[i] : 0).Value;
				list.Add(new ChartDataPoint(x, y));
			}

			var result = new AreaSeries
			{
				DataSource = list,
				TooltipEnabled = false,
				AnimationEnabled = false,
				StrokeWidth = 0f,
				Color = max.FillColor.ToNative(),
				DataMarker =
				{
					ShowMarker = false
				}
			};

			return result;
		}

		/// <summary>
		/// Thin, selectable line for one plot curve; its label is the curve name, which GetSeries
		/// and the selection handler parse.
		/// </summary>
		LineSeries GetSplineSeries(Series s)
		{
			var series = new LineSeries
			{
				DataSource = GetSplineData(s),
				Label = s.Name,
				LegendIcon = ChartLegendIcon.Rectangle,
				TooltipEnabled = false,
				AnimationEnabled = false,
				DataPointSelectionEnabled = true,
				StrokeWidth = 1f,
				Color = s.COLOR.ToNative(),
				DataMarker =
				{
					ShowMarker = false,
					MarkerColor = s.COLOR.ToNative(),
					MarkerStrokeColor = s.FillColor.ToNative()
				}
			};

			return series;
		}

		/// <summary>
		/// Working point drawn as a 15-pixel marker with a white outline, coloured for the current
		/// mode. Returns null if building it throws.
		/// </summary>
		BubbleSeries GetBubbleSeries(Series s)
		{
			try
			{
				var list = new ArrayList();
				for (var i = 0; i < s.X.Count; i++)
				{
					var x =  Flow.FromLH(s.X[i]).Value;
					var y =  Head.FromMCA(s.Y[i]).Value;

					list.Add(new ChartDataPoint(x, y, 0));
				}

				var result = new BubbleSeries
				{
					DataSource = list,
					Label = s.Name,
					LegendIcon = ChartLegendIcon.Rectangle,
					TooltipEnabled = false,
					AnimationEnabled = false,
					DataPointSelectionEnabled = true,
					StrokeWidth = 15f,
					DataMarker =
					{
						ShowMarker = true,
						MarkerWidth = 15,
						MarkerHeight = 15,
						MarkerStrokeWidth = 1,
						MarkerColor = GetColorForBtn(_currentChartButton),
						MarkerStrokeColor = Color.White
					}
				};
				return result;
			}
			catch (System.Exception exception)
			{
				DeviceLog.Log(exception);
				return null;
			}

		}

		/// <summary>
		/// The working point is red while the device reports flow under the red line; otherwise it
		/// takes the mode colour.
		/// </summary>
		void SetPointColor()
		{
			if (Device.Info.FlowUnderRedLine)
			{
				point.DataMarker.MarkerColor = Color.Red;
				return;
			}

			point.DataMarker.MarkerColor = GetColorForBtn(_currentChartButton);
		}

		/// <summary>
		/// Looks up all views of the layout. It wraps each mode button in a TopbarButton with its
		/// own selected colour and sets the fonts. Every view used elsewhere in this class is
		/// assigned here.
		/// </summary>
		protected override void InjectViews()
		{
			txtVolume = FindViewById<TextView>(Resource.Id.txtVolume);
			txtPressure = FindViewById<TextView>(Resource.Id.txtPressure);
			txtPower = FindViewById<TextView>(Resource.Id.txtPower);
			txtRotation = FindViewById<TextView>(Resource.Id.txtRotation);
			lyRoatation = FindViewById<LinearLayout>(Resource.Id.lyRoatation);

			frameLayout = FindViewById<FrameLayout>(Resource.Id.frameLayout);
			rlFrameLayout = FindViewById(Resource.Id.rlFrameLayout);
			loading_ll = FindViewById<LinearLayout>(Resource.Id.loading_ll);
			xLabel = FindViewById<TextView>(Resource.Id.xLabel);
			yLabel = FindViewById<VerticalTextView>(Resource.Id.yLabel);
			bottomData = FindViewById(Resource.Id.bottomData);
			bottomLine = FindViewById(Resource.Id.bottomLine);

			minmaxSliderText = FindViewById<TextView>(Resource.Id.minmaxSliderText);
			minmaxSlider = FindViewById<SeekBar>(Resource.Id.minmaxSlider);

			chartControlsView = FindViewById(Resource.Id.chartControlsView);
			llArrowGreen = FindViewById<LinearLayout>(Resource.Id.llArrowGreen);
			llArrowOrange = FindViewById<LinearLayout>(Resource.Id.llArrowOrange);
			llSlider = FindViewById<LinearLayout>(Resource.Id.llSlider);

			proportionalChartArrowLeft = FindViewById<ImageView>(Resource.Id.proportionalChartArrowLeft);
			proportionalChartArrowRight = FindViewById<ImageView>(Resource.Id.proportionalChartArrowRight);
			proportionalArrowsValue = FindViewById<TextView>(Resource.Id.proportionalArrowsValue);

			constantChartArrowLeft = FindViewById<ImageView>(Resource.Id.constantChartArrowLeft);
			constantChartArrowRight = FindViewById<ImageView>(Resource.Id.constantChartArrowRight);
			constantArrowsValue = FindViewById<TextView>(Resource.Id.constantArrowsValue);

			minmaxChartButton = FindViewById<LinearLayout>(Resource.Id.minmaxChartButton);
			constantChartButton = FindViewById<LinearLayout>(Resource.Id.constantChartButton);
			proportionalChartButton = FindViewById<LinearLayout>(Resource.Id.proportionalChartButton);
			automaticChartButton = FindViewById<LinearLayout>(Resource.Id.automaticChartButton);

			minmaxChartButtonText = new TopbarButton(minmaxChartButton, ContextCompat.GetColor(Context, Resource.Color.blue_800).ToColor());
			constantChartButtonText = new TopbarButton(constantChartButton, ContextCompat.GetColor(Context, Resource.Color.orange_800).ToColor());
			proportionalChartButtonText = new TopbarButton(proportionalChartButton, ContextCompat.GetColor(Context, Resource.Color.green_800).ToColor());
			automaticChartButtonText = new TopbarButton(automaticChartButton, ContextCompat.GetColor(Context, Resource.Color.purple_800).ToColor());

			debugWindow = FindViewById<ScrollView>(Resource.Id.debugWindow);
			debugText = FindViewById<TextView>(Resource.Id.debugText);

			NoBleDialog = FindViewById<LinearLayout>(Resource.Id.NoBleDialog);
			NoBleDialogRefreshImg = FindViewById<ImageView>(Resource.Id.NoBleDialogRefreshImg);
			NoBleDialogTitle = FindViewById<TextView>(Resource.Id.NoBleDialogTitle);
			NoBleDialogMessage = FindViewById<TextView>(Resource.Id.NoBleDialogMessage);

			NoBleDialogTitle.Typeface = FontManager.Get(TFont.GalanoGrotesqueBold);
			txtVolume.Typeface = FontManager.Get(TFont.JostMedium);
			txtPressure.Typeface = FontManager.Get(TFont.JostMedium);
			txtPower.Typeface = FontManager.Get(TFont.JostMedium);
			txtRotation.Typeface = FontManager.Get(TFont.JostMedium);
			proportionalArrowsValue.Typeface = FontManager.Get(TFont.JostRegular);
			constantArrowsValue.Typeface = FontManager.Get(TFont.JostRegular);

		}

		/// <summary>
		/// Selection look for one mode button holding an ImageView and a TextView. The image's
		/// original background is kept so it can be put back on selection. The constructor applies
		/// the unselected look at once, and setting the same Selected value again does nothing.
		/// </summary>
		private class TopbarButton
		{
			readonly ImageView _imageView;
			readonly TextView _textView;
			readonly Drawable _drawable;
			readonly Color _selectedColor;
			readonly Color _unselectedColor;


			bool _selected;
			public TopbarButton(View view, Color selectedColor)
			{
				_imageView = view.GetViewWithType<ImageView>();
				_textView = view.GetViewWithType<TextView>();
				_drawable = _imageView.Background;
				_selectedColor = selectedColor;
				_unselectedColor = new Color(196, 196, 196);

				HandleState();
			}

			public string Text { get => _textView.Text; set => _textView.Text = value; }

			public bool Selected
			{
				get => _selected;
				set
				{
					if (_selected == value)
					{
						return;
					}

					_selected = value;
					this.HandleState();
				}
			}

			/// <summary>
			/// Selected shows a white icon on the stored background with the coloured text.
			/// Unselected removes the background and greys both the icon and the text with RGB 196.
			/// </summary>
			void HandleState()
			{
				if (this.Selected)
				{


					_imageView.SetColorFilter(Color.White);
					_imageView.Background = _drawable;
					_textView.SetTextColor(_selectedColor);

					return;
				}

				_imageView.SetColorFilter(_unselectedColor);
				_imageView.Background = null;
				_textView.SetTextColor(_unselectedColor);
			}
		}

    }
}
