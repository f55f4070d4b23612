/*
 * Maps Android resource names to the integer ids that Android APIs take, grouped into nested
 * classes by resource type: view and attribute-value ids, integers, layouts, the launcher mipmap,
 * raw files and strings. Each field is a const int that packs package, type and entry into one
 * number, so callers pass names such as Resource.Layout.activity_home to SetContentView or
 * Resource.Id.btn_left to FindViewById instead of literal numbers. Each nested class has a static
 * constructor that calls ResourceIdManager.UpdateIdValues, and a private constructor so no code
 * outside the class can create one. Every field shown is const, so the classes keep no changeable
 * state. The directive that follows turns off warning CS1591, which would otherwise flag each
 * public member that has no XML doc comment.
 */
#pragma warning disable 1591

namespace Droid
{
	public partial class Resource
	{
		
		/// <summary>
		/// Holds the view and attribute-value ids used by layouts. Code looks views up with these,
		/// for example FindViewById(Resource.Id.btn_helpline_call). Each value follows the Android
		/// layout 0xPPTTEEEE: package byte, type byte, then a 16-bit entry index. For example, ALT
		/// = 2131361842 = 0x7F0A0032, which is package 0x7F, type 0x0A and entry 0x32 (50). All
		/// entries in this class share the 0x7F0A prefix. Any other prefix would make the lookup
		/// resolve to a different resource type.
		/// </summary>
		public partial class Id
		{
			
			/// <summary>
			/// Ids in this class are const. Code that reads them gets the number copied in at build
			/// time. If the resource table is rebuilt with different numbers, every assembly that
			/// uses them has to be rebuilt as well. Otherwise it keeps looking up the old numbers
			/// and gets back null views or the wrong views.
			/// </summary>
			public const int ALT = 2131361842;
			
			/// <summary>
			/// CTRL through SYM carry on from ALT one entry at a time, from 51 to 55 (0x33 to
			/// 0x37), so CTRL is 0x7F0A0033. Code that checks these should compare against each
			/// name, not against ALT plus an offset, because the numbers come from the resource
			/// table and not from their order here.
			/// </summary>
			public const int CTRL = 2131361843;
			
			public const int FUNCTION = 2131361844;
			
			public const int META = 2131361845;
			
			public const int SHIFT = 2131361846;
			
			public const int SYM = 2131361847;
			
			/// <summary>
			/// access = 2131361938 = 0x7F0A0092, which is entry 146. Fields in this class are
			/// ordered by name, with upper case first, so a field's place in the list says nothing
			/// about its value. action0, just below, is entry 407.
			/// </summary>
			public const int access = 2131361938;
			
			/// <summary>
			/// action0 = 2131362199 = 0x7F0A0197, which is entry 407. It sits beside access in name
			/// order but far from it in value.
			/// </summary>
			public const int action0 = 2131362199;
			
			public const int action_bar = 2131361916;
			
			/// <summary>
			/// action_bar_activity_content is entry 1 (0x7F0A0001). Together with
			/// item_touch_helper_previous_elevation at entry 0, it is at the low end of the Id
			/// range.
			/// </summary>
			public const int action_bar_activity_content = 2131361793;
			
			public const int action_bar_container = 2131361915;
			
			public const int action_bar_root = 2131361911;
			
			public const int action_bar_spinner = 2131361794;
			
			public const int action_bar_subtitle = 2131361883;
			
			public const int action_bar_title = 2131361882;
			
			public const int action_container = 2131362196;
			
			public const int action_context_bar = 2131361917;
			
			public const int action_divider = 2131362203;
			
			public const int action_image = 2131362197;
			
			public const int action_menu_divider = 2131361795;
			
			public const int action_menu_presenter = 2131361796;
			
			public const int action_mode_bar = 2131361913;
			
			public const int action_mode_bar_stub = 2131361912;
			
			public const int action_mode_close_button = 2131361884;
			
			public const int action_text = 2131362198;
			
			public const int actions = 2131362211;
			
			public const int actions_nr_close_value = 2131361959;
			
			public const int actions_nr_label = 2131361956;
			
			public const int actions_nr_open_value = 2131361958;
			
			public const int actions_nr_value = 2131361957;
			
			public const int activity_chooser_view_content = 2131361885;
			
			public const int add = 2131361831;
			
			public const int address = 2131362174;
			
			public const int alertTitle = 2131361904;
			
			public const int all = 2131361874;
			
			/// <summary>
			/// always, collapseActionView, ifRoom, never and withText take entries 56 to 60 in a
			/// row (0x7F0A0038 to 0x7F0A003C). They are among the attribute-value ids this class
			/// holds next to view ids.
			/// </summary>
			public const int always = 2131361848;
			
			public const int appBarLayout = 2131361970;
			
			/// <summary>
			/// async = 2131361878 = 0x7F0A0056, which is entry 86. In C#, async is only a
			/// contextual keyword, so the bare name compiles here, unlike fixed, which needs the @
			/// prefix.
			/// </summary>
			public const int async = 2131361878;
			
			public const int auto = 2131361860;
			
			public const int auxiliary = 2131362019;
			
			public const int back = 2131362002;
			
			public const int backImg = 2131362024;
			
			public const int bar = 2131362181;
			
			public const int bar_close = 2131362221;
			
			public const int bar_ll = 2131362220;
			
			public const int bar_open = 2131362222;
			
			public const int bar_view = 2131362012;
			
			public const int beginning = 2131361839;
			
			public const int blank = 2131361939;
			
			public const int blocking = 2131361879;
			
			public const int bottom = 2131361853;
			
			public const int bt_off_key_ly = 2131362027;
			
			public const int bt_off_key_msg = 2131362029;
			
			public const int bt_off_key_title = 2131362028;
			
			/// <summary>
			/// btn_helpline_call = 2131362005 = 0x7F0A00D5, which is entry 213. FindViewById
			/// returns null when the current layout has no view with this id, so having the id here
			/// does not mean the view is on screen.
			/// </summary>
			public const int btn_helpline_call = 2131362005;
			
			/// <summary>
			/// Every field is a const int, so these ids are valid case labels. A click handler can
			/// switch on a view's Id and write case Resource.Id.btn_left: directly.
			/// </summary>
			public const int btn_left = 2131362162;
			
			public const int btn_new_order_parts = 2131362052;
			
			public const int btn_new_order_send = 2131362054;
			
			public const int btn_register_intervention_save = 2131362110;
			
			public const int btn_request = 2131362135;
			
			public const int btn_right = 2131362163;
			
			public const int btn_toolbar_right = 2131361980;
			
			public const int buttonPanel = 2131361891;
			
			public const int c_cabrio_bus = 2131362132;
			
			public const int c_cabrio_light = 2131362119;
			
			public const int c_cabriole = 2131362118;
			
			public const int c_cover_truck = 2131362131;
			
			public const int c_flip_tarp = 2131362128;
			
			public const int c_galoppino = 2131362121;
			
			public const int c_integro = 2131362127;
			
			public const int c_intermedio = 2131362123;
			
			public const int c_overquick = 2131362125;
			
			/// <summary>
			/// c_pin_layout, c_pin_text and c_pin_view are entries 197, 198 and 199. The n_pin_*
			/// ids follow at 200 to 202 and v_pin_* at 203 and 204. Each is a separate id, so code
			/// that handles one pin group does not match views of another.
			/// </summary>
			public const int c_pin_layout = 2131361989;
			
			public const int c_pin_text = 2131361990;
			
			public const int c_pin_view = 2131361991;
			
			public const int c_rail_tarp = 2131362129;
			
			public const int c_roll_wing = 2131362126;
			
			public const int c_scarr_lab = 2131362130;
			
			public const int c_tarp_all = 2131362124;
			
			public const int c_tell_one = 2131362122;
			
			public const int c_tendi_light = 2131362120;
			
			public const int cancel_action = 2131362200;
			
			public const int cap_layout = 2131362063;
			
			public const int cap_text = 2131362064;
			
			public const int card = 2131362031;
			
			public const int cb_login_terms_and_condition = 2131362038;
			
			/// <summary>
			/// center, center_horizontal and center_vertical are entries 69, 70 and 71 (0x7F0A0045
			/// to 0x7F0A0047). They are three distinct values, and none of them equals another.
			/// </summary>
			public const int center = 2131361861;
			
			public const int center_horizontal = 2131361862;
			
			public const int center_vertical = 2131361863;
			
			public const int change = 2131361997;
			
			public const int check = 2131362180;
			
			public const int checkbox = 2131361907;
			
			public const int chronometer = 2131362207;
			
			public const int city = 2131361962;
			
			public const int city_arrow_down = 2131361964;
			
			public const int city_arrow_up = 2131361965;
			
			public const int city_count = 2131361963;
			
			public const int city_layout = 2131362066;
			
			/// <summary>
			/// city_ll through city_top_recycler take entries 169 to 176, one after another,
			/// starting at 0x7F0A00A9.
			/// </summary>
			public const int city_ll = 2131361961;
			
			public const int city_recycler = 2131361966;
			
			public const int city_text = 2131362065;
			
			public const int city_top_ll = 2131361967;
			
			public const int city_top_recycler = 2131361968;
			
			public const int clip_horizontal = 2131361870;
			
			public const int clip_vertical = 2131361871;
			
			/// <summary>
			/// close here is 2131362169 = 0x7F0A0179 (entry 377), while Raw.close is 0x7F080000.
			/// The names match but the type bytes differ, so the two values are never equal.
			/// Passing this one to OpenRawResource does not reach the raw file.
			/// </summary>
			public const int close = 2131362169;
			
			public const int code = 2131362179;
			
			public const int code_info = 2131361934;
			
			public const int code_label = 2131362111;
			
			public const int code_layout = 2131361932;
			
			public const int code_text = 2131361933;
			
			public const int code_value = 2131362112;
			
			public const int collapseActionView = 2131361849;
			
			public const int company_layout = 2131362059;
			
			public const int company_text = 2131362060;
			
			public const int contacts_text = 2131362097;
			
			public const int container = 2131362148;
			
			public const int content = 2131362217;
			
			/// <summary>
			/// contentPanel is entry 102 (0x7F0A0066), content_frame is entry 190 (0x7F0A00BE) and
			/// content is entry 425 (0x7F0A01A9). These are three distinct ids with similar names.
			/// Using the wrong one makes FindViewById return null or a different view.
			/// </summary>
			public const int contentPanel = 2131361894;
			
			public const int content_frame = 2131361982;
			
			public const int coordinator = 2131362149;
			
			public const int country_ll = 2131362081;
			
			public const int country_view = 2131362082;
			
			public const int cover = 2131362018;
			
			public const int current = 2131361949;
			
			public const int current_label = 2131361950;
			
			public const int current_sub_label = 2131361951;
			
			public const int custom = 2131361901;
			
			public const int customPanel = 2131361900;
			
			public const int date_label = 2131362182;
			
			public const int date_value = 2131362183;
			
			public const int decor_content_parent = 2131361914;
			
			public const int default_activity_button = 2131361888;
			
			public const int design_bottom_sheet = 2131362151;
			
			/// <summary>
			/// design_menu_item_action_area is 0x7F0A016E here, and
			/// Layout.design_menu_item_action_area is 0x7F040037. One names a view inside a layout
			/// and the other names the layout to inflate, so the class prefix decides which is
			/// meant.
			/// </summary>
			public const int design_menu_item_action_area = 2131362158;
			
			public const int design_menu_item_action_area_stub = 2131362157;
			
			public const int design_menu_item_text = 2131362156;
			
			public const int design_navigation_view = 2131362155;
			
			public const int details = 2131362058;
			
			public const int disableHome = 2131361824;
			
			/// <summary>
			/// drawer_layout = 2131361969 = 0x7F0A00B1, which is entry 177. left_drawer, further
			/// down, is entry 193.
			/// </summary>
			public const int drawer_layout = 2131361969;
			
			public const int edit_query = 2131361918;
			
			public const int edit_text = 2131362215;
			
			public const int email = 2131362176;
			
			public const int email_layout = 2131361998;
			
			public const int email_text = 2131361999;
			
			public const int emptyTxt = 2131362046;
			
			public const int end = 2131361840;
			
			public const int end_day = 2131361944;
			
			public const int end_ll = 2131361943;
			
			public const int end_month_year = 2131361945;
			
			public const int end_padder = 2131362213;
			
			public const int engine_label = 2131361954;
			
			public const int engine_value = 2131361955;
			
			public const int enterAlways = 2131361855;
			
			public const int enterAlwaysCollapsed = 2131361856;
			
			public const int exitUntilCollapsed = 2131361857;
			
			public const int expand_activities_button = 2131361886;
			
			public const int expanded_menu = 2131361906;
			
			public const int fill = 2131361872;
			
			public const int fill_horizontal = 2131361873;
			
			public const int fill_vertical = 2131361864;
			
			/// <summary>
			/// The @ prefix is needed because "fixed" is a C# keyword. The resource name is still
			/// "fixed". Code must refer to the field as Resource.Id.@fixed.
			/// </summary>
			public const int @fixed = 2131361876;
			
			public const int fl_code = 2131362116;
			
			public const int fl_register_intervention_parts = 2131362107;
			
			public const int flag = 2131362036;
			
			public const int forever = 2131361880;
			
			public const int forgot = 2131362040;
			
			public const int ghost_view = 2131361802;
			
			public const int graph = 2131361960;
			
			public const int gray_ll = 2131362035;
			
			public const int green_ll = 2131362008;
			
			public const int green_text = 2131362009;
			
			public const int home = 2131361797;
			
			public const int homeAsUp = 2131361825;
			
			public const int icon = 2131361890;
			
			public const int icon_group = 2131362212;
			
			public const int ifRoom = 2131361850;
			
			public const int image = 2131361887;
			
			public const int image_loading = 2131362191;
			
			public const int img = 2131362160;
			
			public const int imgGraphics = 2131362171;
			
			public const int imgRefresh = 2131362032;
			
			public const int img_card = 2131362190;
			
			public const int img_logo = 2131362224;
			
			public const int imgbtn_new_order_date = 2131362049;
			
			public const int imgbtn_register_date = 2131362105;
			
			public const int info = 2131362208;
			
			public const int italic = 2131361881;
			
			/// <summary>
			/// item_touch_helper_previous_elevation = 2131361792 = 0x7F0A0000, which is entry 0 and
			/// the base of this class. Subtracting 2131361792 from any Id value gives its entry
			/// index. For example, btn_helpline_call 2131362005 - 2131361792 = 213.
			/// </summary>
			public const int item_touch_helper_previous_elevation = 2131361792;
			
			public const int label = 2131361988;
			
			public const int largeLabel = 2131362147;
			
			public const int left = 2131361865;
			
			public const int left_drawer = 2131361985;
			
			public const int line = 2131362219;
			
			public const int line1 = 2131361815;
			
			public const int line3 = 2131361816;
			
			public const int link = 2131362134;
			
			public const int listMode = 2131361821;
			
			public const int list_item = 2131361889;
			
			public const int ll_address = 2131362173;
			
			public const int loadingImage = 2131362194;
			
			public const int loadingProgressBar = 2131362192;
			
			public const int loadingProgressWheel = 2131362195;
			
			public const int location = 2131362172;
			
			public const int location_text = 2131362099;
			
			public const int login = 2131362041;
			
			public const int logo = 2131361981;
			
			public const int mainItem = 2131362225;
			
			public const int manual = 2131362167;
			
			public const int manual3 = 2131362022;
			
			/// <summary>
			/// masked = 2131362231 = 0x7F0A01B7, which is entry 439. The package byte is 0x7F, so
			/// the int's sign bit is clear and each id here is a positive int, below int.MaxValue
			/// (0x7FFFFFFF).
			/// </summary>
			public const int masked = 2131362231;
			
			public const int media_actions = 2131362202;
			
			public const int media_text = 2131362098;
			
			public const int menu = 2131361971;
			
			public const int menu_title = 2131361973;
			
			public const int message = 2131362214;
			
			public const int middle = 2131361841;
			
			public const int mini = 2131361875;
			
			public const int mini_truck = 2131361977;
			
			public const int mini_truck_ll = 2131361976;
			
			public const int mini_truck_nav_down = 2131361978;
			
			/// <summary>
			/// mini_truck_nav_up (entry 187), title_nav_up (entry 183) and nav_up (entry 435) are
			/// three separate ids. A handler that tests for one of them does not catch taps on the
			/// other two.
			/// </summary>
			public const int mini_truck_nav_up = 2131361979;
			
			public const int msg = 2131362161;
			
			public const int multiply = 2131361832;
			
			public const int n_pin_layout = 2131361992;
			
			public const int n_pin_text = 2131361993;
			
			public const int n_pin_view = 2131361994;
			
			public const int name_info = 2131361937;
			
			public const int name_label = 2131362113;
			
			public const int name_layout = 2131361935;
			
			public const int name_text = 2131361936;
			
			public const int name_value = 2131362114;
			
			public const int nation_bar = 2131362068;
			
			public const int nation_img = 2131362069;
			
			public const int nation_ll = 2131362067;
			
			public const int nation_text = 2131362070;
			
			public const int nav_down = 2131362226;
			
			public const int nav_up = 2131362227;
			
			public const int navigation_header_container = 2131362154;
			
			public const int never = 2131361851;
			
			public const int news_recycler = 2131362055;
			
			public const int next = 2131361952;
			
			public const int nextCard = 2131362020;
			
			public const int nextImg = 2131362023;
			
			public const int next_label = 2131361953;
			
			public const int no_bt_ly = 2131362030;
			
			public const int no_bt_msg = 2131362034;
			
			public const int no_bt_title = 2131362033;
			
			public const int none = 2131361826;
			
			public const int normal = 2131361822;
			
			public const int not_used_text = 2131362096;
			
			public const int notes_label = 2131362188;
			
			public const int notes_value = 2131362189;
			
			public const int notification_background = 2131362210;
			
			public const int notification_main_column = 2131362205;
			
			public const int notification_main_column_container = 2131362204;
			
			public const int out_ll = 2131362216;
			
			public const int parallax = 2131361868;
			
			public const int parentPanel = 2131361893;
			
			public const int parent_matrix = 2131361803;
			
			public const int parts_label = 2131362184;
			
			public const int parts_value = 2131362185;
			
			public const int phone = 2131362177;
			
			public const int phone_bar = 2131362074;
			
			public const int phone_code_img = 2131362075;
			
			public const int phone_code_ll = 2131362073;
			
			public const int phone_code_text = 2131362076;
			
			public const int phone_layout = 2131362077;
			
			public const int phone_text = 2131362078;
			
			public const int pin = 2131361869;
			
			public const int pin_layout = 2131362000;
			
			public const int pin_text = 2131362001;
			
			public const int pin_view = 2131362037;
			
			public const int previous = 2131361947;
			
			public const int previous_label = 2131361948;
			
			/// <summary>
			/// privacy1_check, privacy1_text and privacy1_error are entries 291, 292 and 293. The
			/// same three fields repeat for privacy2 to privacy4, at entries 294 to 302. Code that
			/// handles all four rows has to name each field, because they are separate constants.
			/// </summary>
			public const int privacy1_check = 2131362083;
			
			public const int privacy1_error = 2131362085;
			
			public const int privacy1_text = 2131362084;
			
			public const int privacy2_check = 2131362086;
			
			public const int privacy2_error = 2131362088;
			
			public const int privacy2_text = 2131362087;
			
			public const int privacy3_check = 2131362089;
			
			public const int privacy3_error = 2131362091;
			
			public const int privacy3_text = 2131362090;
			
			public const int privacy4_check = 2131362092;
			
			public const int privacy4_error = 2131362094;
			
			public const int privacy4_text = 2131362093;
			
			public const int progress = 2131362143;
			
			public const int progressBar = 2131362165;
			
			public const int progress_bar = 2131362140;
			
			public const int progress_circular = 2131361798;
			
			public const int progress_horizontal = 2131361799;
			
			public const int progress_img = 2131362014;
			
			public const int progress_ll = 2131362136;
			
			public const int progress_ly = 2131362013;
			
			public const int progress_percent = 2131362141;
			
			public const int progress_text = 2131362139;
			
			public const int progress_title = 2131362138;
			
			/// <summary>
			/// radio is entry 117. checkbox (115) and shortcut (116) sit just before it, so the
			/// three are adjacent values with unrelated names.
			/// </summary>
			public const int radio = 2131361909;
			
			public const int read_only = 2131362145;
			
			public const int recycler = 2131362045;
			
			public const int recycler_back = 2131362080;
			
			public const int recycler_bottom = 2131361987;
			
			public const int recycler_bottom_ll = 2131361986;
			
			public const int recycler_ll = 2131362044;
			
			public const int recycler_rl = 2131362079;
			
			public const int recycler_top = 2131361984;
			
			public const int recycler_top_ll = 2131361983;
			
			public const int reference = 2131362175;
			
			public const int register = 2131362043;
			
			public const int register_view = 2131362042;
			
			public const int reset_pin = 2131362003;
			
			public const int rf3 = 2131362021;
			
			public const int right = 2131361866;
			
			public const int right_icon = 2131362209;
			
			public const int right_side = 2131362206;
			
			public const int save_image_matrix = 2131361804;
			
			public const int save_non_transition_alpha = 2131361805;
			
			public const int save_scale_type = 2131361806;
			
			public const int screen = 2131361833;
			
			public const int scroll = 2131361858;
			
			public const int scrollIndicatorDown = 2131361899;
			
			public const int scrollIndicatorUp = 2131361895;
			
			public const int scrollView = 2131361896;
			
			public const int scrollable = 2131361877;
			
			public const int search_badge = 2131361920;
			
			public const int search_bar = 2131361919;
			
			public const int search_button = 2131361921;
			
			public const int search_close_btn = 2131361926;
			
			public const int search_edit_frame = 2131361922;
			
			public const int search_go_btn = 2131361928;
			
			public const int search_mag_icon = 2131361923;
			
			public const int search_plate = 2131361924;
			
			public const int search_src_text = 2131361925;
			
			/// <summary>
			/// search_voice_btn = 2131361929 = 0x7F0A0089, which is entry 137. It is the last of
			/// the search_* run that begins at search_bar, entry 127.
			/// </summary>
			public const int search_voice_btn = 2131361929;
			
			public const int select_dialog_listview = 2131361930;
			
			public const int service_label = 2131362186;
			
			public const int service_value = 2131362187;
			
			public const int shortcut = 2131361908;
			
			public const int showCustom = 2131361827;
			
			public const int showHome = 2131361828;
			
			public const int showTitle = 2131361829;
			
			public const int skip = 2131362168;
			
			public const int smallLabel = 2131362146;
			
			public const int snackbar_action = 2131362153;
			
			public const int snackbar_text = 2131362152;
			
			public const int snap = 2131361859;
			
			public const int sound_check = 2131362101;
			
			public const int sound_text = 2131362102;
			
			public const int spacer = 2131361892;
			
			public const int split_action_bar = 2131361800;
			
			public const int src_atop = 2131361834;
			
			public const int src_in = 2131361835;
			
			public const int src_over = 2131361836;
			
			public const int start = 2131361867;
			
			public const int start_day = 2131361941;
			
			public const int start_ll = 2131361940;
			
			public const int start_month_year = 2131361942;
			
			public const int status_bar_latest_event_content = 2131362201;
			
			public const int stop = 2131362025;
			
			public const int stop_pressed = 2131362026;
			
			public const int street_layout = 2131362062;
			
			public const int street_text = 2131362061;
			
			public const int subMenuContent = 2131362228;
			
			public const int subMenuItems = 2131362229;
			
			public const int subTitle = 2131361931;
			
			public const int sub_text = 2131362178;
			
			public const int sub_title = 2131362170;
			
			public const int submenuarrow = 2131361910;
			
			public const int submit_area = 2131361927;
			
			public const int subtitle = 2131362095;
			
			public const int tabMode = 2131361823;
			
			public const int tag_transition_group = 2131361817;
			
			/// <summary>
			/// text = 0x7F0A001A (entry 26) and title = 0x7F0A001C (entry 28). Several layouts can
			/// use short names like these. FindViewById searches only the view tree it is called
			/// on, so the same id can find a different view in each tree.
			/// </summary>
			public const int text = 2131361818;
			
			public const int text2 = 2131361819;
			
			public const int textSpacerNoButtons = 2131361898;
			
			public const int textSpacerNoTitle = 2131361897;
			
			public const int textViewStatus = 2131362193;
			
			public const int text_input_password_toggle = 2131362159;
			
			public const int textinput_counter = 2131361812;
			
			public const int textinput_error = 2131361813;
			
			public const int time = 2131362057;
			
			public const int title = 2131361820;
			
			public const int titleDividerNoCustom = 2131361905;
			
			public const int title_ll = 2131361972;
			
			public const int title_nav_down = 2131361974;
			
			public const int title_nav_up = 2131361975;
			
			public const int title_template = 2131361903;
			
			public const int top = 2131361854;
			
			public const int topPanel = 2131361902;
			
			public const int touch_outside = 2131362150;
			
			public const int transition_current_scene = 2131361807;
			
			public const int transition_layout_save = 2131361808;
			
			public const int transition_position = 2131361809;
			
			public const int transition_scene_layoutid_cache = 2131361810;
			
			public const int transition_transform = 2131361811;
			
			public const int truck = 2131362016;
			
			public const int truck_img = 2131362015;
			
			public const int truck_rl = 2131362011;
			
			/// <summary>
			/// tv_code (entry 323), tv_new_order_code (255), tv_register_intervention_code (311)
			/// and code_text (141) differ only in prefix. Each one identifies its own view.
			/// </summary>
			public const int tv_code = 2131362115;
			
			public const int tv_login_terms_and_condition = 2131362039;
			
			public const int tv_name = 2131362117;
			
			public const int tv_new_order_code = 2131362047;
			
			public const int tv_new_order_date = 2131362048;
			
			public const int tv_new_order_name = 2131362050;
			
			public const int tv_new_order_notes = 2131362053;
			
			public const int tv_new_order_parts = 2131362051;
			
			public const int tv_notes = 2131362133;
			
			public const int tv_register_intervention_code = 2131362103;
			
			public const int tv_register_intervention_date = 2131362104;
			
			public const int tv_register_intervention_notes = 2131362109;
			
			public const int tv_register_intervention_parts = 2131362106;
			
			public const int tv_register_intervention_service = 2131362108;
			
			public const int txtMsg = 2131362166;
			
			public const int txtTitle = 2131362164;
			
			public const int txt_helpline_assistance = 2131362004;
			
			public const int type = 2131362056;
			
			public const int uncover = 2131362017;
			
			public const int uniform = 2131361837;
			
			public const int up = 2131361801;
			
			public const int up_to_date = 2131362142;
			
			public const int update = 2131362144;
			
			public const int update_ll = 2131362137;
			
			public const int useLogo = 2131361830;
			
			public const int used_text = 2131362100;
			
			public const int v_pin_layout = 2131361995;
			
			public const int v_pin_text = 2131361996;
			
			/// <summary>
			/// value = 2131362218 = 0x7F0A01AA, which is entry 426. In C#, value is special only
			/// inside property and indexer setters, so it works as a field name without the @
			/// prefix.
			/// </summary>
			public const int value = 2131362218;
			
			public const int view_offset_helper = 2131361814;
			
			public const int visible = 2131362230;
			
			public const int vta_layout = 2131362071;
			
			public const int vta_text = 2131362072;
			
			public const int warning = 2131362010;
			
			public const int withText = 2131361852;
			
			public const int wrap_content = 2131361838;
			
			public const int year_month = 2131361946;
			
			public const int yellow_ll = 2131362006;
			
			public const int yellow_text = 2131362007;
			
			/// <summary>
			/// zero = 2131362223 = 0x7F0A01AF, which is entry 431 and the last field by name. Other
			/// code binds to these names. Renaming a field breaks every use of it, while a changed
			/// number only requires those uses to be rebuilt.
			/// </summary>
			public const int zero = 2131362223;
			
			/// <summary>
			/// Runs once, before any member of Id is first read at run time. UpdateIdValues lets
			/// Xamarin.Android bring the resource id fields of referenced libraries into line with
			/// the ids in the app package. The const fields here are not changed by it, because the
			/// compiler copies a const value into every call site when it builds.
			/// </summary>
			static Id()
			{
				// The global:: qualifier makes Android.Runtime resolve from the root namespace, so
				// no nearer type or namespace named Android can capture the name. The same call
				// appears in the static constructor of each nested class here.
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			/// <summary>
			/// The private constructor stops anyone creating an instance. The class only carries
			/// constants, and those are read through the type name.
			/// </summary>
			private Id()
			{
			}
		}
		
		/// <summary>
		/// Holds the ids of integer resources, such as animation durations in milliseconds and
		/// maximum line counts. The ids use type byte 0x0F. For example,
		/// abc_config_activityDefaultDur = 2131689472 = 0x7F0F0000, which is entry 0. To read the
		/// value itself, call Resources.GetInteger with the id. The id number is not the duration.
		/// </summary>
		public class Integer
		{
			
			public const int abc_config_activityDefaultDur = 2131689472;
			
			/// <summary>
			/// abc_config_activityShortDur is entry 1 (0x7F0F0001). The ten Integer fields fill
			/// entries 0 to 9 with no gap, ending at status_bar_notification_info_maxnum =
			/// 2131689481 = 0x7F0F0009.
			/// </summary>
			public const int abc_config_activityShortDur = 2131689473;
			
			public const int app_bar_elevation_anim_duration = 2131689477;
			
			public const int bottom_sheet_slide_duration = 2131689478;
			
			/// <summary>
			/// cancel_button_image_alpha = 0x7F0F0002, which is entry 2. Only the id is kept here.
			/// The number it resolves to through GetInteger lives in the packaged resources and can
			/// be set per device configuration.
			/// </summary>
			public const int cancel_button_image_alpha = 2131689474;
			
			public const int config_tooltipAnimTime = 2131689475;
			
			/// <summary>
			/// design_snackbar_text_max_lines = 0x7F0F0004, which is entry 4. The id and the line
			/// count are different numbers. If 2131689476 were passed straight to a method that
			/// expects a count, it would be read as more than two billion lines.
			/// </summary>
			public const int design_snackbar_text_max_lines = 2131689476;
			
			public const int hide_password_duration = 2131689479;
			
			public const int show_password_duration = 2131689480;
			
			/// <summary>
			/// status_bar_notification_info_maxnum has the same stem as
			/// String.status_bar_notification_info_overflow, which is 0x7F0D0026. Their type bytes,
			/// 0x0F and 0x0D, keep the two values apart.
			/// </summary>
			public const int status_bar_notification_info_maxnum = 2131689481;
			
			/// <summary>
			/// This does the same as in Id. It runs on first access to Integer and brings library
			/// resource ids into line with the app package.
			/// </summary>
			static Integer()
			{
				// Each nested class has its own static constructor, so initialising Id does not
				// run this one. UpdateIdValues is called once for each nested class that gets
				// initialised.
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			/// <summary>
			/// Integer is declared without partial, unlike Id, Layout, Mipmap and Raw. No other
			/// declaration can add fields to it, so this block is the whole class.
			/// </summary>
			private Integer()
			{
			}
		}
		
		/// <summary>
		/// Holds the layout ids that are passed to SetContentView or to LayoutInflater.Inflate. The
		/// ids use type byte 0x04. For example, abc_action_bar_title_item = 2130968576 =
		/// 0x7F040000, which is entry 0. Layouts named activity_* set up screens, item_* set up
		/// list rows, and view_* set up reusable views.
		/// </summary>
		public partial class Layout
		{
			
			/// <summary>
			/// abc_action_bar_title_item is entry 0. Unlike in Id, the Layout fields are in name
			/// order and value order at once. Its 102 fields fill entries 0 to 101 (0x7F040000 to
			/// 0x7F040065) in sequence.
			/// </summary>
			public const int abc_action_bar_title_item = 2130968576;
			
			public const int abc_action_bar_up_container = 2130968577;
			
			public const int abc_action_menu_item_layout = 2130968578;
			
			public const int abc_action_menu_layout = 2130968579;
			
			public const int abc_action_mode_bar = 2130968580;
			
			public const int abc_action_mode_close_item_material = 2130968581;
			
			public const int abc_activity_chooser_view = 2130968582;
			
			public const int abc_activity_chooser_view_list_item = 2130968583;
			
			public const int abc_alert_dialog_button_bar_material = 2130968584;
			
			public const int abc_alert_dialog_material = 2130968585;
			
			public const int abc_alert_dialog_title_material = 2130968586;
			
			public const int abc_dialog_title_material = 2130968587;
			
			public const int abc_expanded_menu_layout = 2130968588;
			
			public const int abc_list_menu_item_checkbox = 2130968589;
			
			public const int abc_list_menu_item_icon = 2130968590;
			
			public const int abc_list_menu_item_layout = 2130968591;
			
			public const int abc_list_menu_item_radio = 2130968592;
			
			public const int abc_popup_menu_header_item_layout = 2130968593;
			
			public const int abc_popup_menu_item_layout = 2130968594;
			
			public const int abc_screen_content_include = 2130968595;
			
			public const int abc_screen_simple = 2130968596;
			
			public const int abc_screen_simple_overlay_action_mode = 2130968597;
			
			public const int abc_screen_toolbar = 2130968598;
			
			public const int abc_search_dropdown_item_icons_2line = 2130968599;
			
			public const int abc_search_view = 2130968600;
			
			public const int abc_select_dialog_material = 2130968601;
			
			/// <summary>
			/// activity_access = 2130968602 = 0x7F04001A, which is entry 26. SetContentView with
			/// this id inflates the layout as the activity's content. FindViewById with Id values
			/// finds that layout's views only after this call.
			/// </summary>
			public const int activity_access = 2130968602;
			
			public const int activity_actions = 2130968603;
			
			public const int activity_assistance = 2130968604;
			
			public const int activity_base_menu = 2130968605;
			
			public const int activity_black = 2130968606;
			
			public const int activity_change_pin = 2130968607;
			
			public const int activity_change_username = 2130968608;
			
			public const int activity_forgot = 2130968609;
			
			public const int activity_helpline = 2130968610;
			
			public const int activity_home = 2130968611;
			
			public const int activity_login = 2130968612;
			
			public const int activity_menu = 2130968613;
			
			public const int activity_my_manual = 2130968614;
			
			public const int activity_new_order = 2130968615;
			
			public const int activity_news = 2130968616;
			
			public const int activity_news_details = 2130968617;
			
			/// <summary>
			/// activity_register1, activity_register2 and activity_register3 are entries 42, 43 and
			/// 44. They are three separate layouts, so editing the views in one does not change the
			/// other two.
			/// </summary>
			public const int activity_register1 = 2130968618;
			
			public const int activity_register2 = 2130968619;
			
			public const int activity_register3 = 2130968620;
			
			public const int activity_register_intervention = 2130968621;
			
			public const int activity_register_intervention_list = 2130968622;
			
			public const int activity_request_manual = 2130968623;
			
			public const int activity_update = 2130968624;
			
			public const int design_bottom_navigation_item = 2130968625;
			
			public const int design_bottom_sheet_dialog = 2130968626;
			
			public const int design_layout_snackbar = 2130968627;
			
			public const int design_layout_snackbar_include = 2130968628;
			
			public const int design_layout_tab_icon = 2130968629;
			
			public const int design_layout_tab_text = 2130968630;
			
			public const int design_menu_item_action_area = 2130968631;
			
			public const int design_navigation_item = 2130968632;
			
			public const int design_navigation_item_header = 2130968633;
			
			public const int design_navigation_item_separator = 2130968634;
			
			public const int design_navigation_item_subheader = 2130968635;
			
			public const int design_navigation_menu = 2130968636;
			
			public const int design_navigation_menu_item = 2130968637;
			
			public const int design_text_input_password_icon = 2130968638;
			
			public const int dialog_default = 2130968639;
			
			public const int dialog_devices = 2130968640;
			
			public const int dialog_label = 2130968641;
			
			/// <summary>
			/// item_assistance through item_string take entries 66 to 73. Passing an Id value where
			/// one of these is expected does not find a layout, because its type byte is 0x0A and
			/// not 0x04.
			/// </summary>
			public const int item_assistance = 2130968642;
			
			public const int item_country_code = 2130968643;
			
			public const int item_device = 2130968644;
			
			public const int item_intervention = 2130968645;
			
			public const int item_language = 2130968646;
			
			public const int item_manual = 2130968647;
			
			public const int item_news = 2130968648;
			
			public const int item_string = 2130968649;
			
			public const int loading = 2130968650;
			
			/// <summary>
			/// loadingimage is all lower case here, while the view id Resource.Id.loadingImage has
			/// a capital I. C# names are case-sensitive, so Resource.Layout.loadingImage does not
			/// compile. The layout is 0x7F04004B (entry 75), and the view is 0x7F0A0192 (entry
			/// 402).
			/// </summary>
			public const int loadingimage = 2130968651;
			
			public const int loadingprogress = 2130968652;
			
			public const int notification_action = 2130968653;
			
			public const int notification_action_tombstone = 2130968654;
			
			public const int notification_media_action = 2130968655;
			
			public const int notification_media_cancel_action = 2130968656;
			
			public const int notification_template_big_media = 2130968657;
			
			public const int notification_template_big_media_custom = 2130968658;
			
			public const int notification_template_big_media_narrow = 2130968659;
			
			public const int notification_template_big_media_narrow_custom = 2130968660;
			
			public const int notification_template_custom_big = 2130968661;
			
			public const int notification_template_icon_group = 2130968662;
			
			public const int notification_template_lines_media = 2130968663;
			
			public const int notification_template_media = 2130968664;
			
			public const int notification_template_media_custom = 2130968665;
			
			public const int notification_template_part_chronometer = 2130968666;
			
			public const int notification_template_part_time = 2130968667;
			
			public const int select_dialog_item_material = 2130968668;
			
			public const int select_dialog_multichoice_material = 2130968669;
			
			public const int select_dialog_singlechoice_material = 2130968670;
			
			public const int support_simple_spinner_dropdown_item = 2130968671;
			
			public const int tooltip = 2130968672;
			
			public const int view_country = 2130968673;
			
			public const int view_graph = 2130968674;
			
			public const int view_graph_item = 2130968675;
			
			public const int view_menu = 2130968676;
			
			/// <summary>
			/// view_menu_item = 2130968677 = 0x7F040065, which is entry 101. It is the last Layout
			/// field both by name and by value.
			/// </summary>
			public const int view_menu_item = 2130968677;
			
			/// <summary>
			/// This does the same as in Id. It runs on first access to Layout.
			/// </summary>
			static Layout()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			/// <summary>
			/// Layout is partial, so other declarations may add members to it. A class can have
			/// only one static constructor across all its parts, so anything they add shares the
			/// one above.
			/// </summary>
			private Layout()
			{
			}
		}
		
		/// <summary>
		/// Holds the launcher icon id. It uses type byte 0x03: ic_launcher = 2130903040 =
		/// 0x7F030000. When the icon is picked, Android chooses the density variant that suits the
		/// device.
		/// </summary>
		public partial class Mipmap
		{
			
			/// <summary>
			/// ic_launcher is entry 0 and the only field in Mipmap, so any other icon name reached
			/// through Resource.Mipmap does not compile.
			/// </summary>
			public const int ic_launcher = 2130903040;
			
			/// <summary>
			/// This does the same as in Id. It runs on first access to Mipmap.
			/// </summary>
			static Mipmap()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			/// <summary>
			/// Mipmap is partial like Layout. A second part that declared its own static
			/// constructor would not compile alongside the one above.
			/// </summary>
			private Mipmap()
			{
			}
		}
		
		/// <summary>
		/// Holds the ids of raw resource files, such as the "open" and "close" entries. The ids use
		/// type byte 0x08: close = 2131230720 = 0x7F080000 and open = 0x7F080001. To read their
		/// bytes, call Resources.OpenRawResource with the id.
		/// </summary>
		public partial class Raw
		{
			
			/// <summary>
			/// close and open are entries 0 and 1 of Raw. OpenRawResource returns a Stream, and the
			/// caller should dispose of it. The id itself can be passed again for each new stream.
			/// </summary>
			public const int close = 2131230720;
			
			/// <summary>
			/// open = 2131230721 = 0x7F080001. Reading Resource.Raw.open only yields that number
			/// and does not open anything.
			/// </summary>
			public const int open = 2131230721;
			
			/// <summary>
			/// This does the same as in Id. It runs on first access to Raw.
			/// </summary>
			static Raw()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Raw()
			{
			}
		}
		
		/// <summary>
		/// Holds string resource ids. The ids use type byte 0x0D. For example, ApplicationName =
		/// 2131558441 = 0x7F0D0029, which is entry 41. Inside Resource the name String refers to
		/// this nested class and hides System.String. Code in this scope that means the text type
		/// has to write string or global::System.String.
		/// </summary>
		public class String
		{
			
			/// <summary>
			/// An id is not the text itself. To get the text for the device's current locale, call
			/// GetString(Resource.String.ApplicationName).
			/// </summary>
			public const int ApplicationName = 2131558441;
			
			/// <summary>
			/// Hello = 2131558440 = 0x7F0D0028, which is entry 40. ApplicationName is entry 41 and
			/// app_name is entry 42. ApplicationName and app_name are separate entries, so editing
			/// the text behind one leaves the other unchanged.
			/// </summary>
			public const int Hello = 2131558440;
			
			/// <summary>
			/// abc_action_bar_home_description = 0x7F0D0000, which is entry 0. The 43 String fields
			/// cover entries 0 to 42, each used once, but not in name order.
			/// </summary>
			public const int abc_action_bar_home_description = 2131558400;
			
			public const int abc_action_bar_up_description = 2131558401;
			
			public const int abc_action_menu_overflow_description = 2131558402;
			
			public const int abc_action_mode_done = 2131558403;
			
			public const int abc_activity_chooser_view_see_all = 2131558404;
			
			public const int abc_activitychooserview_choose_application = 2131558405;
			
			public const int abc_capital_off = 2131558406;
			
			public const int abc_capital_on = 2131558407;
			
			/// <summary>
			/// abc_font_family_body_1_material through abc_font_family_title_material are entries
			/// 18 to 29 (0x7F0D0012 to 0x7F0D001D). They come after the abc_search* and
			/// abc_shareactionprovider* ids in value, although they come before them by name.
			/// </summary>
			public const int abc_font_family_body_1_material = 2131558418;
			
			public const int abc_font_family_body_2_material = 2131558419;
			
			public const int abc_font_family_button_material = 2131558420;
			
			public const int abc_font_family_caption_material = 2131558421;
			
			public const int abc_font_family_display_1_material = 2131558422;
			
			public const int abc_font_family_display_2_material = 2131558423;
			
			public const int abc_font_family_display_3_material = 2131558424;
			
			public const int abc_font_family_display_4_material = 2131558425;
			
			public const int abc_font_family_headline_material = 2131558426;
			
			public const int abc_font_family_menu_material = 2131558427;
			
			public const int abc_font_family_subhead_material = 2131558428;
			
			public const int abc_font_family_title_material = 2131558429;
			
			/// <summary>
			/// abc_search_hint = 2131558408 = 0x7F0D0008, which is entry 8. It is listed after the
			/// font family fields by name but lies well below them in value.
			/// </summary>
			public const int abc_search_hint = 2131558408;
			
			public const int abc_searchview_description_clear = 2131558409;
			
			public const int abc_searchview_description_query = 2131558410;
			
			public const int abc_searchview_description_search = 2131558411;
			
			public const int abc_searchview_description_submit = 2131558412;
			
			public const int abc_searchview_description_voice = 2131558413;
			
			public const int abc_shareactionprovider_share_with = 2131558414;
			
			public const int abc_shareactionprovider_share_with_application = 2131558415;
			
			public const int abc_toolbar_collapse_description = 2131558416;
			
			public const int app_name = 2131558442;
			
			public const int appbar_scrolling_view_behavior = 2131558430;
			
			public const int bottom_sheet_behavior = 2131558431;
			
			public const int character_counter_pattern = 2131558432;
			
			public const int library_name = 2131558439;
			
			/// <summary>
			/// password_toggle_content_description is entry 33 (0x7F0D0021). The path_password_*
			/// fields after it take entries 34 to 37.
			/// </summary>
			public const int password_toggle_content_description = 2131558433;
			
			public const int path_password_eye = 2131558434;
			
			public const int path_password_eye_mask_strike_through = 2131558435;
			
			public const int path_password_eye_mask_visible = 2131558436;
			
			public const int path_password_strike_through = 2131558437;
			
			public const int search_menu_title = 2131558417;
			
			/// <summary>
			/// status_bar_notification_info_overflow = 2131558438 = 0x7F0D0026, which is entry 38.
			/// It has the same stem as Integer.status_bar_notification_info_maxnum, but they are
			/// different resource types.
			/// </summary>
			public const int status_bar_notification_info_overflow = 2131558438;
			
			/// <summary>
			/// This does the same as in Id. It runs on first access to String.
			/// </summary>
			static String()
			{
				// This is the sixth and last of the identical UpdateIdValues calls in this block,
				// one in each nested class: Id, Integer, Layout, Mipmap, Raw and String.
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			/// <summary>
			/// The private constructor stops anyone creating an instance. Only the constants are
			/// meant to be used.
			/// </summary>
			private String()
			{
			}
		}
	}
}
#pragma warning restore 1591
