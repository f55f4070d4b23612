#pragma warning disable 1591

namespace Droid
{
	/// <summary>
	/// The ids of this app's own layouts, views and values (Resources/), which the Resource class of
	/// Resource.cs (from another build) lacks. New entries take the next free entry index of their type
	/// byte; the types Resource.cs has no class for take free type bytes: Drawable 0x02, Boolean 0x05,
	/// Color 0x06, Dimension 0x07, Style 0x0E.
	/// </summary>
	public partial class Resource
	{
		public partial class Id
		{
			public const int btn_close = 2131362232;
			public const int iconImageView = 2131362233;
			public const int iconPumpSettingValue = 2131362234;
			public const int image_content = 2131362235;
			public const int image_lock = 2131362236;
			public const int lblRef = 2131362237;
			public const int llAddress = 2131362238;
			public const int text_hint = 2131362239;
			public const int text_status = 2131362240;
			public const int text_title = 2131362241;
			public const int titleTextView = 2131362242;
			public const int txtAddress = 2131362243;
			public const int txtEmail = 2131362244;
			public const int txtLocation = 2131362245;
			public const int txtPhone = 2131362246;
			public const int valueTextView = 2131362247;
			public const int vBar = 2131362248;
		}

		public partial class Layout
		{
			public const int alarm_item = 2130968678;
			public const int custom_edit = 2130968679;
			public const int custom_text = 2130968680;
			public const int dialog = 2130968681;
			public const int RowSettingItem = 2130968682;
			public const int RVItemAssistance = 2130968683;
			public const int RVItemDevice = 2130968684;
		}

		public partial class Mipmap
		{
			public const int notification = 2130903041;
		}

		public class Drawable
		{
			public const int ic_launcher = 2130837504;
			public const int ic_launcher_gray = 2130837505;
			public const int icone_parametres_alarmes_off = 2130837506;
			public const int icone_parametres_alarmes_on = 2130837507;
			public const int icone_parametres_arret_on = 2130837508;
			public const int icone_parametres_energie_on = 2130837509;
			public const int icone_parametres_temps_on = 2130837510;
			public const int image_instructions_cz = 2130837511;
			public const int image_instructions_de = 2130837512;
			public const int image_instructions_en = 2130837513;
			public const int image_instructions_es = 2130837514;
			public const int image_instructions_fr = 2130837515;
			public const int image_instructions_it = 2130837516;
			public const int image_instructions_pl = 2130837517;
			public const int login_bg = 2130837518;
			public const int selector_edittext_background = 2130837519;
		}

		public class Boolean
		{
			public const int isTablet = 2131034112;
		}

		public class Color
		{
			public const int blue = 2131099648;
			public const int blue_800 = 2131099649;
			public const int blue_button = 2131099650;
			public const int blue_grey_text = 2131099651;
			public const int dark_blue_grey_text = 2131099652;
			public const int emboss_text = 2131099653;
			public const int Gray_100 = 2131099654;
			public const int green_800 = 2131099655;
			public const int grey_background = 2131099656;
			public const int orange_800 = 2131099657;
			public const int purple_800 = 2131099658;
			public const int teal = 2131099659;
		}

		public class Dimension
		{
			public const int medium_text = 2131165184;
			public const int small_text = 2131165185;
		}

		public class Style
		{
			public const int AlertDialogTheme = 2131623936;
			public const int CustomAlertDialog = 2131623937;
			public const int MyAlertDialogTheme = 2131623938;
			public const int Theme_Base = 2131623939;
		}

		/// <summary>
		/// The attribute arrays Resource.Designer.cs fills in.
		/// </summary>
		public partial class Styleable
		{
			public static int[] ActionBar;
			public static int[] ActionBarLayout;
			public static int[] ActionMenuItemView;
			public static int[] ActionMode;
			public static int[] ActivityChooserView;
			public static int[] AlertDialog;
			public static int[] AppBarLayout;
			public static int[] AppBarLayoutStates;
			public static int[] AppBarLayout_Layout;
			public static int[] AppCompatImageView;
			public static int[] AppCompatSeekBar;
			public static int[] AppCompatTextHelper;
			public static int[] AppCompatTextView;
			public static int[] AppCompatTheme;
			public static int[] BorderView;
			public static int[] BottomNavigationView;
			public static int[] BottomSheetBehavior_Layout;
			public static int[] ButtonBarLayout;
			public static int[] CardView;
			public static int[] CollapsingToolbarLayout;
			public static int[] CollapsingToolbarLayout_Layout;
			public static int[] ColorStateListItem;
			public static int[] CompoundButton;
			public static int[] CoordinatorLayout;
			public static int[] CoordinatorLayout_Layout;
			public static int[] DesignTheme;
			public static int[] DrawerArrowToggle;
			public static int[] FloatingActionButton;
			public static int[] FloatingActionButton_Behavior_Layout;
			public static int[] FontFamily;
			public static int[] FontFamilyFont;
			public static int[] ForegroundLinearLayout;
			public static int[] LinearLayoutCompat;
			public static int[] LinearLayoutCompat_Layout;
			public static int[] ListPopupWindow;
			public static int[] MenuGroup;
			public static int[] MenuItem;
			public static int[] MenuView;
			public static int[] NavigationView;
			public static int[] PopupWindow;
			public static int[] PopupWindowBackgroundState;
			public static int[] ProgressWheel;
			public static int[] RecycleListView;
			public static int[] RecyclerView;
			public static int[] ScrimInsetsFrameLayout;
			public static int[] ScrollingViewBehavior_Layout;
			public static int[] SearchView;
			public static int[] SnackbarLayout;
			public static int[] Spinner;
			public static int[] SwitchCompat;
			public static int[] TabItem;
			public static int[] TabLayout;
			public static int[] TextAppearance;
			public static int[] TextInputLayout;
			public static int[] Toolbar;
			public static int[] View;
			public static int[] ViewBackgroundHelper;
			public static int[] ViewStubCompat;
		}
	}
}
#pragma warning restore 1591
