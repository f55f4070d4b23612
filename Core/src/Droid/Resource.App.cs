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
			/// <summary>
			/// View ids use type byte 0x0A. For example, 2131362232 − 2130706432 (0x7F000000) =
			/// 655800 = 0x0A0000 + 440, so btn_close is 0x7F0A01B8, entry 0x1B8. This block rises
			/// by one per line to vBar at entry 0x1C8 (456), seventeen ids. Because these are
			/// const, their values are copied into callers at compile time, so a changed id only
			/// takes effect once its users are rebuilt.
			/// </summary>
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
			/// <summary>
			/// A second block starts at home_frame, 2131362800, entry 0x3F0 (1008), and rises
			/// without gaps to txt_name at 0x41A (1050). The values, not the order in the file,
			/// decide each entry, and no index may appear twice within the Id type, or two names
			/// would find the same view.
			/// </summary>
			public const int home_frame = 2131362800;
			public const int img_admin = 2131362801;
			public const int img_air = 2131362802;
			public const int img_back = 2131362803;
			public const int img_cover = 2131362804;
			public const int img_demo = 2131362805;
			public const int img_info = 2131362806;
			public const int img_menu = 2131362807;
			public const int img_next = 2131362808;
			public const int img_padlock = 2131362809;
			public const int img_progress = 2131362810;
			public const int img_refresh = 2131362811;
			public const int img_rf = 2131362812;
			public const int img_stop = 2131362813;
			public const int img_stop_pressed = 2131362814;
			public const int img_truck = 2131362815;
			public const int img_uncover = 2131362816;
			public const int img_wire = 2131362817;
			public const int ll_content = 2131362818;
			public const int ll_green = 2131362819;
			public const int ll_yellow = 2131362820;
			public const int ly_gray = 2131362821;
			public const int ly_key = 2131362822;
			public const int ly_no_bt = 2131362823;
			public const int ly_progress = 2131362824;
			public const int menu_bottom = 2131362825;
			public const int menu_logo = 2131362826;
			public const int menu_right = 2131362827;
			public const int menu_top = 2131362828;
			public const int menu_truck = 2131362829;
			public const int next_card = 2131362830;
			public const int rl_truck = 2131362831;
			public const int tv_auxiliary = 2131362832;
			public const int tv_cover = 2131362833;
			public const int tv_msg = 2131362834;
			public const int tv_msg_key = 2131362835;
			public const int tv_title = 2131362836;
			public const int tv_title_key = 2131362837;
			public const int tv_truck = 2131362838;
			public const int tv_uncover = 2131362839;
			public const int tv_warning = 2131362840;
			public const int txt_modelname = 2131362841;
			public const int txt_name = 2131362842;
			/// <summary>
			/// A third block starts at CheckTerms1, 2131362600, entry 0x328 (808), and rises by one
			/// per line to yLabel at 0x3BF (959). That is 152 ids, which sit between the second
			/// block above and the fourth block below.
			/// </summary>
			public const int CheckTerms1 = 2131362600;
			public const int CheckTerms2 = 2131362601;
			public const int CheckTerms3 = 2131362602;
			public const int CheckTerms4 = 2131362603;
			public const int NoBleDialog = 2131362604;
			public const int NoBleDialogMessage = 2131362605;
			public const int NoBleDialogRefreshImg = 2131362606;
			public const int NoBleDialogTitle = 2131362607;
			public const int RecyclerView_parametres = 2131362608;
			public const int activity_tutorial_action = 2131362609;
			public const int activity_tutorial_description = 2131362610;
			public const int activity_tutorial_pager = 2131362611;
			public const int activity_tutorial_skip = 2131362612;
			public const int activity_tutorial_tablayout = 2131362613;
			public const int activity_tutorial_title = 2131362614;
			public const int automaticChartButton = 2131362615;
			public const int back_button = 2131362616;
			public const int bottomData = 2131362617;
			public const int bottomLine = 2131362618;
			public const int btnSave = 2131362619;
			public const int btn_cancel = 2131362620;
			public const int btn_demo = 2131362621;
			public const int btn_login = 2131362622;
			public const int btn_ok = 2131362623;
			public const int btn_register = 2131362624;
			public const int btn_resetpin = 2131362625;
			public const int cImg1 = 2131362626;
			public const int cImg2 = 2131362627;
			public const int cImg3 = 2131362628;
			public const int cProdInfoCartBig = 2131362629;
			public const int cart = 2131362630;
			public const int cartBig = 2131362631;
			public const int cbSendEmail = 2131362632;
			public const int cb_remember_me = 2131362633;
			public const int ceAddr = 2131362634;
			public const int ceComp = 2131362635;
			public const int ceDate = 2131362636;
			public const int ceEnergy = 2131362637;
			public const int ceGps = 2131362638;
			public const int ceInst = 2131362639;
			public const int ceInstId = 2131362640;
			public const int ceInstOver = 2131362641;
			public const int ceName = 2131362642;
			public const int ceNote = 2131362643;
			public const int ceOpMod = 2131362644;
			public const int cePow = 2131362645;
			public const int cePres = 2131362646;
			public const int ceRot = 2131362647;
			public const int ceSendEmail = 2131362648;
			public const int ceShut = 2131362649;
			public const int ceVol = 2131362650;
			public const int ceWorkTime = 2131362651;
			public const int chartControlsView = 2131362652;
			public const int company = 2131362653;
			public const int constantArrowsValue = 2131362654;
			public const int constantChartArrowLeft = 2131362655;
			public const int constantChartArrowRight = 2131362656;
			public const int constantChartButton = 2131362657;
			public const int date = 2131362658;
			public const int debugText = 2131362659;
			public const int debugWindow = 2131362660;
			public const int editCompany = 2131362661;
			public const int editConfirmPin = 2131362662;
			public const int editEmail = 2131362663;
			public const int editInstaller = 2131362664;
			public const int editPin = 2131362665;
			public const int emailBar = 2131362666;
			public const int frag_diag = 2131362667;
			public const int frag_param = 2131362668;
			public const int frameLayout = 2131362669;
			public const int genInfo = 2131362670;
			public const int gps = 2131362671;
			public const int graphHint = 2131362672;
			public const int graphImg = 2131362673;
			public const int graphImgBig = 2131362674;
			public const int image_alarm = 2131362675;
			public const int image_back = 2131362676;
			public const int img1 = 2131362677;
			public const int img2 = 2131362678;
			public const int img3 = 2131362679;
			public const int imgBack = 2131362680;
			public const int imgCompany = 2131362681;
			public const int imgConfirm = 2131362682;
			public const int imgEmail = 2131362683;
			public const int imgInstaller = 2131362684;
			public const int imgNation = 2131362685;
			public const int imgPin = 2131362686;
			public const int installer = 2131362687;
			public const int installerId = 2131362688;
			public const int listView = 2131362689;
			public const int llArrowGreen = 2131362690;
			public const int llArrowOrange = 2131362691;
			public const int llLoading = 2131362692;
			public const int llNation = 2131362693;
			public const int llSlider = 2131362694;
			public const int loading_ll = 2131362695;
			public const int lyPin = 2131362696;
			public const int lyRoatation = 2131362697;
			public const int minmaxChartButton = 2131362698;
			public const int minmaxSlider = 2131362699;
			public const int minmaxSliderText = 2131362700;
			public const int name = 2131362701;
			public const int notes = 2131362702;
			public const int operatingMode = 2131362703;
			public const int power = 2131362704;
			public const int pressure = 2131362705;
			public const int prodInfo = 2131362706;
			public const int prodInfoCartBig = 2131362707;
			public const int prodInfoCartBigView = 2131362708;
			public const int proportionalArrowsValue = 2131362709;
			public const int proportionalChartArrowLeft = 2131362710;
			public const int proportionalChartArrowRight = 2131362711;
			public const int proportionalChartButton = 2131362712;
			public const int rlAlarmLog = 2131362713;
			public const int rlBack = 2131362714;
			public const int rlFrameLayout = 2131362715;
			public const int rlInfo_Gen = 2131362716;
			public const int rlInfo_Prod = 2131362717;
			public const int rlNext = 2131362718;
			public const int rlPhoto = 2131362719;
			public const int rlSaveAlarmLog = 2131362720;
			public const int rlValue_Settings = 2131362721;
			public const int rotation = 2131362722;
			public const int scroll_presentation = 2131362723;
			public const int shutdowns = 2131362724;
			public const int tab_diag = 2131362725;
			public const int tab_param = 2131362726;
			public const int tab_time = 2131362727;
			public const int totalEnergy = 2131362728;
			public const int tvBack = 2131362729;
			public const int tvGraph = 2131362730;
			public const int tvNext = 2131362731;
			public const int tvPhoto = 2131362732;
			public const int tvSaveAlarLog = 2131362733;
			public const int txtNation = 2131362734;
			public const int txtPower = 2131362735;
			public const int txtPressure = 2131362736;
			public const int txtRotation = 2131362737;
			public const int txtVolume = 2131362738;
			public const int txt_email = 2131362739;
			public const int txt_pin = 2131362740;
			public const int txt_power = 2131362741;
			public const int txt_pressure = 2131362742;
			public const int txt_rotation = 2131362743;
			public const int txt_volume = 2131362744;
			public const int valuesSettings = 2131362745;
			public const int viewPager = 2131362746;
			public const int view_button = 2131362747;
			public const int volume = 2131362748;
			public const int worktime = 2131362749;
			public const int xLabel = 2131362750;
			public const int yLabel = 2131362751;
			/// <summary>
			/// A fourth block starts at AdapterTopColumnRV1, 2131362400, entry 0x260 (608), and
			/// ends at update_version_tv, 0x2B4 (692). It holds the ids that this app's adapters
			/// and dialogs look up, such as intervention_date, news_title, bt_list and dialog_left.
			/// </summary>
			public const int AdapterTopColumnRV1 = 2131362400;
			public const int AssitanceTextView = 2131362401;
			public const int CPinLayout = 2131362402;
			public const int CPinText = 2131362403;
			public const int CPinView = 2131362404;
			public const int CallButton = 2131362405;
			public const int Change = 2131362406;
			public const int City = 2131362407;
			public const int CityArrowDown = 2131362408;
			public const int CityArrowUp = 2131362409;
			public const int CityCount = 2131362410;
			public const int CityLL = 2131362411;
			public const int CityRecycler = 2131362412;
			public const int CityTopLL = 2131362413;
			public const int CityTopRecycler = 2131362414;
			public const int CodeEditText = 2131362415;
			public const int DateEditText = 2131362416;
			public const int DateImageButton = 2131362417;
			public const int EmailEditText = 2131362418;
			public const int NPinLayout = 2131362419;
			public const int NPinText = 2131362420;
			public const int NPinView = 2131362421;
			public const int NameEditText = 2131362422;
			public const int NotesEditText = 2131362423;
			public const int PartsEditText = 2131362424;
			public const int SaveButton = 2131362425;
			public const int SendButton = 2131362426;
			public const int ServiceEditText = 2131362427;
			public const int Title = 2131362428;
			public const int VPinLayout = 2131362429;
			public const int VPinText = 2131362430;
			public const int access_btn = 2131362431;
			public const int access_sub_title_tv = 2131362432;
			public const int actions_act_actions_nr_close_value_tv = 2131362433;
			public const int actions_act_actions_nr_label_tv = 2131362434;
			public const int actions_act_actions_nr_open_value_tv = 2131362435;
			public const int actions_act_actions_nr_value_tv = 2131362436;
			public const int actions_act_all_ll = 2131362437;
			public const int actions_act_blank_tv = 2131362438;
			public const int actions_act_current_label_tv = 2131362439;
			public const int actions_act_current_ll = 2131362440;
			public const int actions_act_current_sublabel_tv = 2131362441;
			public const int actions_act_end_day_tv = 2131362442;
			public const int actions_act_end_ll = 2131362443;
			public const int actions_act_end_month_tv = 2131362444;
			public const int actions_act_engine_label_tv = 2131362445;
			public const int actions_act_engine_value_tv = 2131362446;
			public const int actions_act_graph_fl = 2131362447;
			public const int actions_act_next_label_tv = 2131362448;
			public const int actions_act_next_ll = 2131362449;
			public const int actions_act_previous_label_tv = 2131362450;
			public const int actions_act_previous_ll = 2131362451;
			public const int actions_act_start_day_tv = 2131362452;
			public const int actions_act_start_ll = 2131362453;
			public const int actions_act_start_month_tv = 2131362454;
			public const int actions_act_year_month_ll = 2131362455;
			/// <summary>
			/// BtDeviceListDialog looks up bt_empty, bt_list and bt_title in the view inflated from
			/// DialogBtDeviceList. If they disagree with that layout, FindViewById returns null and
			/// setting the text fails.
			/// </summary>
			public const int bt_empty = 2131362456;
			public const int bt_list = 2131362457;
			public const int bt_title = 2131362458;
			public const int code_body_label = 2131362459;
			public const int code_body_value = 2131362460;
			/// <summary>
			/// DefaultDialog reads all five dialog_ ids from DialogDefault. It hides the parts it
			/// isn't given, but every one of these views must still exist in the layout.
			/// </summary>
			public const int dialog_img = 2131362461;
			public const int dialog_left = 2131362462;
			public const int dialog_message = 2131362463;
			public const int dialog_right = 2131362464;
			public const int dialog_title = 2131362465;
			/// <summary>
			/// Each RVInterventionAdapter row holder reads the four intervention_ ids once from an
			/// RVItemIntervention row.
			/// </summary>
			public const int intervention_date = 2131362466;
			public const int intervention_notes = 2131362467;
			public const int intervention_parts = 2131362468;
			public const int intervention_service = 2131362469;
			public const int list_recycler = 2131362470;
			public const int manual_covers_rv = 2131362471;
			public const int manuals_empty_tv = 2131362472;
			public const int manuals_rv = 2131362473;
			public const int name_body_label = 2131362474;
			public const int name_body_value = 2131362475;
			public const int news_content = 2131362476;
			/// <summary>
			/// news_date, news_title and news_type feed the bindings of RVNewsAdapter's rows
			/// inflated from RVItemNews.
			/// </summary>
			public const int news_date = 2131362477;
			public const int news_items_rv = 2131362478;
			public const int news_title = 2131362479;
			public const int news_type = 2131362480;
			public const int update_btn = 2131362481;
			public const int update_progress = 2131362482;
			public const int update_state_tv = 2131362483;
			public const int update_version_tv = 2131362484;
		}

		public partial class Layout
		{
			/// <summary>
			/// Layouts use type byte 0x04. For example, 2130968678 − 2130706432 = 262246 = 0x040000
			/// + 0x66, so alarm_item is entry 0x66 (102), and the block ends at RVItemDevice, 0x6C
			/// (108).
			/// </summary>
			public const int alarm_item = 2130968678;
			public const int custom_edit = 2130968679;
			public const int custom_text = 2130968680;
			public const int dialog = 2130968681;
			public const int RowSettingItem = 2130968682;
			public const int RVItemAssistance = 2130968683;
			/// <summary>
			/// RVStringAdapter inflates this layout for every label row, including the device rows
			/// of BleScannerDialog.
			/// </summary>
			public const int RVItemDevice = 2130968684;
			/// <summary>
			/// Home, HomeCover and menu_bar take entries 0xE0–0xE2 (224–226).
			/// </summary>
			public const int Home = 2130968800;
			public const int HomeCover = 2130968801;
			public const int menu_bar = 2130968802;
			/// <summary>
			/// CustomAlertDialog through tutorial_fragment span entries 0xAE–0xBB (174–187).
			/// dialog_ble_scanner, at 0xB8 (184), is BleScannerDialog's content view.
			/// </summary>
			public const int CustomAlertDialog = 2130968750;
			public const int FragmentPump_Settings = 2130968751;
			public const int Login = 2130968752;
			public const int ReportItem = 2130968753;
			public const int ReportP1 = 2130968754;
			public const int activity_register = 2130968755;
			public const int activity_report_list = 2130968756;
			public const int activity_report_view = 2130968757;
			public const int activity_tutorial = 2130968758;
			public const int alarm_fragment = 2130968759;
			public const int dialog_ble_scanner = 2130968760;
			public const int home_fragment = 2130968761;
			public const int pump_graphic_fragment = 2130968762;
			public const int tutorial_fragment = 2130968763;
			/// <summary>
			/// ActionsActivity through RVItemIntervention span entries 0x7C–0x8D (124–141). The
			/// last four are inflated by BtDeviceListDialog, DefaultDialog, RVNewsAdapter and
			/// RVInterventionAdapter.
			/// </summary>
			public const int ActionsActivity = 2130968700;
			public const int ActivityAssistanceCenters = 2130968701;
			public const int ActivityChangePin = 2130968702;
			public const int ActivityHelpline = 2130968703;
			public const int ActivityNewOrder = 2130968704;
			public const int ActivityRegisterIntervention = 2130968705;
			public const int NewsActivity = 2130968706;
			public const int RegisterListBodyLayout = 2130968707;
			public const int ActivityAccess = 2130968708;
			public const int ActivityChangeUsername = 2130968709;
			public const int ActivityMyManuals = 2130968710;
			public const int ActivityRequestManual = 2130968711;
			public const int ActivityUpdate = 2130968712;
			public const int ActivityNewsDetails = 2130968713;
			public const int DialogBtDeviceList = 2130968714;
			public const int DialogDefault = 2130968715;
			public const int RVItemNews = 2130968716;
			public const int RVItemIntervention = 2130968717;
		}

		public partial class Mipmap
		{
			/// <summary>
			/// Mipmaps use type byte 0x03: 2130903041 − 2130706432 = 196609 = 0x030000 + 1, so
			/// notification is entry 1.
			/// </summary>
			public const int notification = 2130903041;
		}

		/// <summary>
		/// Declared without partial, so by C# rules this class can have no other part. Every
		/// Resource.Drawable name the code uses must therefore resolve to a constant listed here.
		/// </summary>
		public class Drawable
		{
			/// <summary>
			/// ic_launcher is 2130837504 = 0x7F020000, entry 0. The block rises by one to
			/// selector_edittext_background at entry 0x0F (15).
			/// </summary>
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
			/// <summary>
			/// These hover icons and notification images take entries 0x128–0x133 (296–307).
			/// </summary>
			public const int ic_action_hover = 2130837800;
			public const int ic_assitance_hover = 2130837801;
			public const int ic_home_hover = 2130837802;
			public const int ic_language_hover = 2130837803;
			public const int ic_logout_hover = 2130837804;
			public const int ic_manual_hover = 2130837805;
			public const int ic_news_hover = 2130837806;
			public const int ic_settings_hover = 2130837807;
			public const int ic_update_hover = 2130837808;
			public const int notification_no_message = 2130837809;
			public const int notification_parental = 2130837810;
			public const int notification_remote = 2130837811;
			/// <summary>
			/// These take entries 0xC4–0xC9 (196–201).
			/// </summary>
			public const int ic_flag = 2130837700;
			public const int tutorial_1 = 2130837701;
			public const int tutorial_2 = 2130837702;
			public const int tutorial_3 = 2130837703;
			public const int tutorial_4 = 2130837704;
			public const int tutorial_5 = 2130837705;
			/// <summary>
			/// These take entries 0x60 and 0x61 (96 and 97).
			/// </summary>
			public const int check = 2130837600;
			public const int firmware = 2130837601;
		}

		public partial class Raw
		{
			/// <summary>
			/// Raw files use type byte 0x08: 2131230821 − 2130706432 = 524389 = 0x080000 + 0x65, so
			/// the two entries are 0x65 and 0x66.
			/// </summary>
			public const int camer_door = 2131230821;
			public const int camera_door_close = 2131230822;
		}

		public class Boolean
		{
			/// <summary>
			/// 2131034112 − 2130706432 = 327680 = 0x050000, so this is type 0x05, entry 0.
			/// </summary>
			public const int isTablet = 2131034112;
		}

		public class Color
		{
			/// <summary>
			/// 2131099648 is 0x7F060000. The twelve colors take entries 0 through 0x0B (teal,
			/// 2131099659) in the order written.
			/// </summary>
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
			/// <summary>
			/// 2131165184 is 0x7F070000, so the two dimensions are entries 0 and 1.
			/// </summary>
			public const int medium_text = 2131165184;
			public const int small_text = 2131165185;
		}

		public class Style
		{
			/// <summary>
			/// 2131623936 − 2130706432 = 917504 = 0x0E0000, so the four styles are entries 0
			/// through 3 of type 0x0E.
			/// </summary>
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
			/// <summary>
			/// A static array field starts as null, so indexing any of these before it is assigned
			/// throws NullReferenceException. They are not readonly, so they can be set after the
			/// class loads.
			/// </summary>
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
