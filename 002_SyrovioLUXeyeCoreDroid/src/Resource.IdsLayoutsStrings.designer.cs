#pragma warning disable 1591

namespace Syrovio.LUXeye.Core.Droid {
	
	
	/// <summary>
	///  Auto-generated resource class. Contains fields for each resource in project.
	///  Tooling will auto-generate new fields if necessary.
	/// </summary>
	public partial class Resource {
		
		public class Id {
			
			// aapt resource value: 0x7f0a000b
			public static int MvvmCrossTagId = 2131361803;
			
			// aapt resource value: 0x7f0a000c
			public static int MvxBindingTagUnique = 2131361804;
			
			// aapt resource value: 0x7f0a009c
			public static int action0 = 2131361948;
			
			// aapt resource value: 0x7f0a0067
			public static int action_bar = 2131361895;
			
			// aapt resource value: 0x7f0a0001
			public static int action_bar_activity_content = 2131361793;
			
			// aapt resource value: 0x7f0a0066
			public static int action_bar_container = 2131361894;
			
			// aapt resource value: 0x7f0a0062
			public static int action_bar_root = 2131361890;
			
			// aapt resource value: 0x7f0a0002
			public static int action_bar_spinner = 2131361794;
			
			// aapt resource value: 0x7f0a0048
			public static int action_bar_subtitle = 2131361864;
			
			// aapt resource value: 0x7f0a0047
			public static int action_bar_title = 2131361863;
			
			// aapt resource value: 0x7f0a0068
			public static int action_context_bar = 2131361896;
			
			// aapt resource value: 0x7f0a00a0
			public static int action_divider = 2131361952;
			
			// aapt resource value: 0x7f0a0003
			public static int action_menu_divider = 2131361795;
			
			// aapt resource value: 0x7f0a0004
			public static int action_menu_presenter = 2131361796;
			
			// aapt resource value: 0x7f0a0064
			public static int action_mode_bar = 2131361892;
			
			// aapt resource value: 0x7f0a0063
			public static int action_mode_bar_stub = 2131361891;
			
			// aapt resource value: 0x7f0a0049
			public static int action_mode_close_button = 2131361865;
			
			// aapt resource value: 0x7f0a004a
			public static int activity_chooser_view_content = 2131361866;
			
			// aapt resource value: 0x7f0a0012
			public static int adjust_height = 2131361810;
			
			// aapt resource value: 0x7f0a0013
			public static int adjust_width = 2131361811;
			
			// aapt resource value: 0x7f0a0056
			public static int alertTitle = 2131361878;
			
			// aapt resource value: 0x7f0a002b
			public static int always = 2131361835;
			
			// aapt resource value: 0x7f0a0017
			public static int auto = 2131361815;

			// aapt resource value: 0x7f0a0028
			public static int beginning = 2131361832;
			
			// aapt resource value: 0x7f0a0037
			public static int bottom = 2131361847;
			
			// aapt resource value: 0x7f0a0051
			public static int buttonPanel = 2131361873;
			
			// aapt resource value: 0x7f0a009d
			public static int cancel_action = 2131361949;
			
			// aapt resource value: 0x7f0a0038
			public static int center = 2131361848;

			// aapt resource value: 0x7f0a0039
			public static int center_horizontal = 2131361849;
			
			// aapt resource value: 0x7f0a003a
			public static int center_vertical = 2131361850;
			
			// aapt resource value: 0x7f0a005f
			public static int checkbox = 2131361887;
			
			// aapt resource value: 0x7f0a00a3
			public static int chronometer = 2131361955;
			
			// aapt resource value: 0x7f0a0040
			public static int clip_horizontal = 2131361856;
			
			// aapt resource value: 0x7f0a0041
			public static int clip_vertical = 2131361857;
			
			// aapt resource value: 0x7f0a002c
			public static int collapseActionView = 2131361836;
			
			// aapt resource value: 0x7f0a0057
			public static int contentPanel = 2131361879;
			
			// aapt resource value: 0x7f0a005d
			public static int custom = 2131361885;
			
			// aapt resource value: 0x7f0a005c
			public static int customPanel = 2131361884;
			
			// aapt resource value: 0x7f0a0018
			public static int dark = 2131361816;
			
			// aapt resource value: 0x7f0a0065
			public static int decor_content_parent = 2131361893;
			
			// aapt resource value: 0x7f0a004d
			public static int default_activity_button = 2131361869;
			
			// aapt resource value: 0x7f0a0077
			public static int design_bottom_sheet = 2131361911;
			
			// aapt resource value: 0x7f0a007e
			public static int design_menu_item_action_area = 2131361918;
			
			// aapt resource value: 0x7f0a007d
			public static int design_menu_item_action_area_stub = 2131361917;
			
			// aapt resource value: 0x7f0a007c
			public static int design_menu_item_text = 2131361916;
			
			// aapt resource value: 0x7f0a007b
			public static int design_navigation_view = 2131361915;
			
			// aapt resource value: 0x7f0a001c
			public static int disableHome = 2131361820;
			
			// aapt resource value: 0x7f0a0069
			public static int edit_query = 2131361897;
			
			// aapt resource value: 0x7f0a0029
			public static int end = 2131361833;

			// aapt resource value: 0x7f0a00a8
			public static int end_padder = 2131361960;
			
			// aapt resource value: 0x7f0a0030
			public static int enterAlways = 2131361840;
			
			// aapt resource value: 0x7f0a0031
			public static int enterAlwaysCollapsed = 2131361841;
			
			// aapt resource value: 0x7f0a0032
			public static int exitUntilCollapsed = 2131361842;
			
			// aapt resource value: 0x7f0a004b
			public static int expand_activities_button = 2131361867;
			
			// aapt resource value: 0x7f0a005e
			public static int expanded_menu = 2131361886;
			
			// aapt resource value: 0x7f0a0042
			public static int fill = 2131361858;
			
			// aapt resource value: 0x7f0a0043
			public static int fill_horizontal = 2131361859;
			

			// aapt resource value: 0x7f0a003b
			public static int fill_vertical = 2131361851;
			
			// aapt resource value: 0x7f0a0045
			public static int @fixed = 2131361861;
			
			// aapt resource value: 0x7f0a0005
			public static int home = 2131361797;
			
			// aapt resource value: 0x7f0a001d
			public static int homeAsUp = 2131361821;
			
			// aapt resource value: 0x7f0a00b4
			public static int hour = 2131361972;

			// aapt resource value: 0x7f0a000d
			public static int hybrid = 2131361805;
			
			// aapt resource value: 0x7f0a004f
			public static int icon = 2131361871;

			// aapt resource value: 0x7f0a0014
			public static int icon_only = 2131361812;
			
			// aapt resource value: 0x7f0a002d
			public static int ifRoom = 2131361837;
			
			// aapt resource value: 0x7f0a004c
			public static int image = 2131361868;
			
			// aapt resource value: 0x7f0a00a7
			public static int info = 2131361959;
			
			// aapt resource value: 0x7f0a0000
			public static int item_touch_helper_previous_elevation = 2131361792;

			// aapt resource value: 0x7f0a003c
			public static int left = 2131361852;

			// aapt resource value: 0x7f0a0019
			public static int light = 2131361817;
			
			// aapt resource value: 0x7f0a00a1
			public static int line1 = 2131361953;
			
			// aapt resource value: 0x7f0a00a5
			public static int line3 = 2131361957;
			
			// aapt resource value: 0x7f0a001a
			public static int listMode = 2131361818;

			// aapt resource value: 0x7f0a004e
			public static int list_item = 2131361870;
			
			// aapt resource value: 0x7f0a0081
			public static int loadingImage = 2131361921;
			
			// aapt resource value: 0x7f0a007f
			public static int loadingProgressBar = 2131361919;
			
			// aapt resource value: 0x7f0a0082
			public static int loadingProgressWheel = 2131361922;
			
			// aapt resource value: 0x7f0a009f
			public static int media_actions = 2131361951;

			// aapt resource value: 0x7f0a002a
			public static int middle = 2131361834;
			
			// aapt resource value: 0x7f0a0044
			public static int mini = 2131361860;
			
			// aapt resource value: 0x7f0a00b5
			public static int minute = 2131361973;
			
			// aapt resource value: 0x7f0a008e
			public static int mr_art = 2131361934;
			
			// aapt resource value: 0x7f0a0083
			public static int mr_chooser_list = 2131361923;
			
			// aapt resource value: 0x7f0a0086
			public static int mr_chooser_route_desc = 2131361926;
			
			// aapt resource value: 0x7f0a0084
			public static int mr_chooser_route_icon = 2131361924;
			
			// aapt resource value: 0x7f0a0085
			public static int mr_chooser_route_name = 2131361925;
			
			// aapt resource value: 0x7f0a008b
			public static int mr_close = 2131361931;
			
			// aapt resource value: 0x7f0a0091
			public static int mr_control_divider = 2131361937;
			
			// aapt resource value: 0x7f0a0097
			public static int mr_control_play_pause = 2131361943;
			
			// aapt resource value: 0x7f0a009a
			public static int mr_control_subtitle = 2131361946;
			
			// aapt resource value: 0x7f0a0099
			public static int mr_control_title = 2131361945;
			
			// aapt resource value: 0x7f0a0098
			public static int mr_control_title_container = 2131361944;
			
			// aapt resource value: 0x7f0a008c
			public static int mr_custom_control = 2131361932;
			
			// aapt resource value: 0x7f0a008d
			public static int mr_default_control = 2131361933;
			
			// aapt resource value: 0x7f0a0088
			public static int mr_dialog_area = 2131361928;
			
			// aapt resource value: 0x7f0a0087
			public static int mr_expandable_area = 2131361927;
			
			// aapt resource value: 0x7f0a009b
			public static int mr_group_expand_collapse = 2131361947;
			
			// aapt resource value: 0x7f0a008f
			public static int mr_media_main_control = 2131361935;
			
			// aapt resource value: 0x7f0a008a
			public static int mr_name = 2131361930;
			
			// aapt resource value: 0x7f0a0090
			public static int mr_playback_control = 2131361936;
			
			// aapt resource value: 0x7f0a0089
			public static int mr_title_bar = 2131361929;
			
			// aapt resource value: 0x7f0a0092
			public static int mr_volume_control = 2131361938;


			// aapt resource value: 0x7f0a0093
			public static int mr_volume_group_list = 2131361939;
			
			// aapt resource value: 0x7f0a0095
			public static int mr_volume_item_icon = 2131361941;
			
			// aapt resource value: 0x7f0a0096
			public static int mr_volume_slider = 2131361942;
			
			// aapt resource value: 0x7f0a0023
			public static int multiply = 2131361827;
			
			// aapt resource value: 0x7f0a007a
			public static int navigation_header_container = 2131361914;

			// aapt resource value: 0x7f0a002e
			public static int never = 2131361838;
			
			// aapt resource value: 0x7f0a000e
			public static int none = 2131361806;
			
			// aapt resource value: 0x7f0a000f
			public static int normal = 2131361807;
			
			// aapt resource value: 0x7f0a0035
			public static int parallax = 2131361845;
			
			// aapt resource value: 0x7f0a0053
			public static int parentPanel = 2131361875;
			
			// aapt resource value: 0x7f0a00a9
			public static int percentPicker = 2131361961;
			
			// aapt resource value: 0x7f0a0036
			public static int pin = 2131361846;
			
			// aapt resource value: 0x7f0a00ac
			public static int place_autocomplete_clear_button = 2131361964;
			
			// aapt resource value: 0x7f0a00ae
			public static int place_autocomplete_powered_by_google = 2131361966;
			
			// aapt resource value: 0x7f0a00b0
			public static int place_autocomplete_prediction_primary_text = 2131361968;
			
			// aapt resource value: 0x7f0a00b1
			public static int place_autocomplete_prediction_secondary_text = 2131361969;
			
			// aapt resource value: 0x7f0a00af
			public static int place_autocomplete_progress = 2131361967;
			
			// aapt resource value: 0x7f0a00aa
			public static int place_autocomplete_search_button = 2131361962;
			
			// aapt resource value: 0x7f0a00ab
			public static int place_autocomplete_search_input = 2131361963;
			
			// aapt resource value: 0x7f0a00ad
			public static int place_autocomplete_separator = 2131361965;
			

			// aapt resource value: 0x7f0a0006
			public static int progress_circular = 2131361798;
			
			// aapt resource value: 0x7f0a0007
			public static int progress_horizontal = 2131361799;
			
			// aapt resource value: 0x7f0a0061
			public static int radio = 2131361889;

			// aapt resource value: 0x7f0a003d
			public static int right = 2131361853;

			// aapt resource value: 0x7f0a0010
			public static int satellite = 2131361808;
			
			// aapt resource value: 0x7f0a0024
			public static int screen = 2131361828;

			// aapt resource value: 0x7f0a0033
			public static int scroll = 2131361843;
			
			// aapt resource value: 0x7f0a005b
			public static int scrollIndicatorDown = 2131361883;
			
			// aapt resource value: 0x7f0a0058
			public static int scrollIndicatorUp = 2131361880;
			
			// aapt resource value: 0x7f0a0059
			public static int scrollView = 2131361881;

			// aapt resource value: 0x7f0a0046
			public static int scrollable = 2131361862;
			
			// aapt resource value: 0x7f0a006b
			public static int search_badge = 2131361899;
			
			// aapt resource value: 0x7f0a006a
			public static int search_bar = 2131361898;
			
			// aapt resource value: 0x7f0a006c
			public static int search_button = 2131361900;
			
			// aapt resource value: 0x7f0a0071
			public static int search_close_btn = 2131361905;
			
			// aapt resource value: 0x7f0a006d
			public static int search_edit_frame = 2131361901;
			
			// aapt resource value: 0x7f0a0073
			public static int search_go_btn = 2131361907;
			
			// aapt resource value: 0x7f0a006e
			public static int search_mag_icon = 2131361902;
			
			// aapt resource value: 0x7f0a006f
			public static int search_plate = 2131361903;
			
			// aapt resource value: 0x7f0a0070
			public static int search_src_text = 2131361904;
			
			// aapt resource value: 0x7f0a0074
			public static int search_voice_btn = 2131361908;

			// aapt resource value: 0x7f0a00b6
			public static int seconds = 2131361974;
			
			// aapt resource value: 0x7f0a0075
			public static int select_dialog_listview = 2131361909;
			
			// aapt resource value: 0x7f0a0060
			public static int shortcut = 2131361888;

			// aapt resource value: 0x7f0a001e
			public static int showCustom = 2131361822;
			
			// aapt resource value: 0x7f0a001f
			public static int showHome = 2131361823;
			
			// aapt resource value: 0x7f0a0020
			public static int showTitle = 2131361824;
			
			// aapt resource value: 0x7f0a00b3
			public static int sliding_tabs = 2131361971;
			
			// aapt resource value: 0x7f0a0079
			public static int snackbar_action = 2131361913;
			
			// aapt resource value: 0x7f0a0078
			public static int snackbar_text = 2131361912;
			
			// aapt resource value: 0x7f0a0034
			public static int snap = 2131361844;
			
			// aapt resource value: 0x7f0a0052
			public static int spacer = 2131361874;

			// aapt resource value: 0x7f0a00b2
			public static int spalshImg = 2131361970;
			
			// aapt resource value: 0x7f0a0008
			public static int split_action_bar = 2131361800;
			
			// aapt resource value: 0x7f0a0025
			public static int src_atop = 2131361829;
			
			// aapt resource value: 0x7f0a0026
			public static int src_in = 2131361830;
			
			// aapt resource value: 0x7f0a0027
			public static int src_over = 2131361831;

			// aapt resource value: 0x7f0a0015
			public static int standard = 2131361813;
			
			// aapt resource value: 0x7f0a003e
			public static int start = 2131361854;
			
			// aapt resource value: 0x7f0a009e
			public static int status_bar_latest_event_content = 2131361950;
			
			// aapt resource value: 0x7f0a0072
			public static int submit_area = 2131361906;

			// aapt resource value: 0x7f0a001b
			public static int tabMode = 2131361819;
			
			// aapt resource value: 0x7f0a0011
			public static int terrain = 2131361809;
			
			// aapt resource value: 0x7f0a00a6
			public static int text = 2131361958;
			
			// aapt resource value: 0x7f0a00a4
			public static int text2 = 2131361956;
			
			// aapt resource value: 0x7f0a005a
			public static int textSpacerNoButtons = 2131361882;
			
			// aapt resource value: 0x7f0a0080
			public static int textViewStatus = 2131361920;
			
			// aapt resource value: 0x7f0a00a2
			public static int time = 2131361954;
			
			// aapt resource value: 0x7f0a00b7
			public static int timePicker = 2131361975;
			
			// aapt resource value: 0x7f0a0050
			public static int title = 2131361872;
			
			// aapt resource value: 0x7f0a0055
			public static int title_template = 2131361877;
			
			// aapt resource value: 0x7f0a00b8
			public static int toolbar = 2131361976;
			
			// aapt resource value: 0x7f0a003f
			public static int top = 2131361855;
			
			// aapt resource value: 0x7f0a0054
			public static int topPanel = 2131361876;
			
			// aapt resource value: 0x7f0a0076
			public static int touch_outside = 2131361910;
			
			// aapt resource value: 0x7f0a0009
			public static int up = 2131361801;
			
			// aapt resource value: 0x7f0a0021
			public static int useLogo = 2131361825;
			
			// aapt resource value: 0x7f0a000a
			public static int view_offset_helper = 2131361802;
			
			// aapt resource value: 0x7f0a0094
			public static int volume_item_container = 2131361940;
			
			// aapt resource value: 0x7f0a0016
			public static int wide = 2131361814;
			
			// aapt resource value: 0x7f0a002f
			public static int withText = 2131361839;

			// aapt resource value: 0x7f0a0022
			public static int wrap_content = 2131361826;
			
			static Id() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Id() {
			}
		}
		
		public class Integer {
			
			// aapt resource value: 0x7f090005
			public static int abc_config_activityDefaultDur = 2131296261;
			
			// aapt resource value: 0x7f090006
			public static int abc_config_activityShortDur = 2131296262;
			
			// aapt resource value: 0x7f090004
			public static int abc_max_action_buttons = 2131296260;
			
			// aapt resource value: 0x7f09000a
			public static int bottom_sheet_slide_duration = 2131296266;
			
			// aapt resource value: 0x7f090007
			public static int cancel_button_image_alpha = 2131296263;
			
			// aapt resource value: 0x7f090009
			public static int design_snackbar_text_max_lines = 2131296265;
			

			// aapt resource value: 0x7f090000
			public static int google_play_services_version = 2131296256;

			// aapt resource value: 0x7f090001
			public static int mr_controller_volume_group_list_animation_duration_ms = 2131296257;
			

			// aapt resource value: 0x7f090002
			public static int mr_controller_volume_group_list_fade_in_duration_ms = 2131296258;
			
			// aapt resource value: 0x7f090003
			public static int mr_controller_volume_group_list_fade_out_duration_ms = 2131296259;
			
			// aapt resource value: 0x7f090008
			public static int status_bar_notification_info_maxnum = 2131296264;
			
			static Integer() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Integer() {
			}
		}
		
		public class Interpolator {
			
			// aapt resource value: 0x7f050000
			public static int mr_fast_out_slow_in = 2131034112;

			// aapt resource value: 0x7f050001
			public static int mr_linear_out_slow_in = 2131034113;

			static Interpolator()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Interpolator() {
			}
		}
		
		public class Layout {
			
			// aapt resource value: 0x7f030000
			public static int abc_action_bar_title_item = 2130903040;
			
			// aapt resource value: 0x7f030001
			public static int abc_action_bar_up_container = 2130903041;
			
			// aapt resource value: 0x7f030002
			public static int abc_action_bar_view_list_nav_layout = 2130903042;
			
			// aapt resource value: 0x7f030003
			public static int abc_action_menu_item_layout = 2130903043;
			
			// aapt resource value: 0x7f030004
			public static int abc_action_menu_layout = 2130903044;
			
			// aapt resource value: 0x7f030005
			public static int abc_action_mode_bar = 2130903045;
			
			// aapt resource value: 0x7f030006
			public static int abc_action_mode_close_item_material = 2130903046;
			

			// aapt resource value: 0x7f030007
			public static int abc_activity_chooser_view = 2130903047;
			
			// aapt resource value: 0x7f030008
			public static int abc_activity_chooser_view_list_item = 2130903048;
			
			// aapt resource value: 0x7f030009
			public static int abc_alert_dialog_button_bar_material = 2130903049;
			

			// aapt resource value: 0x7f03000a
			public static int abc_alert_dialog_material = 2130903050;
			
			// aapt resource value: 0x7f03000b
			public static int abc_dialog_title_material = 2130903051;
			
			// aapt resource value: 0x7f03000c
			public static int abc_expanded_menu_layout = 2130903052;
			
			// aapt resource value: 0x7f03000d
			public static int abc_list_menu_item_checkbox = 2130903053;
			

			// aapt resource value: 0x7f03000e
			public static int abc_list_menu_item_icon = 2130903054;

			// aapt resource value: 0x7f03000f
			public static int abc_list_menu_item_layout = 2130903055;

			// aapt resource value: 0x7f030010
			public static int abc_list_menu_item_radio = 2130903056;
			

			// aapt resource value: 0x7f030011
			public static int abc_popup_menu_item_layout = 2130903057;

			// aapt resource value: 0x7f030012
			public static int abc_screen_content_include = 2130903058;
			
			// aapt resource value: 0x7f030013
			public static int abc_screen_simple = 2130903059;

			// aapt resource value: 0x7f030014
			public static int abc_screen_simple_overlay_action_mode = 2130903060;
			
			// aapt resource value: 0x7f030015
			public static int abc_screen_toolbar = 2130903061;
			
			// aapt resource value: 0x7f030016
			public static int abc_search_dropdown_item_icons_2line = 2130903062;
			
			// aapt resource value: 0x7f030017
			public static int abc_search_view = 2130903063;
			
			// aapt resource value: 0x7f030018
			public static int abc_select_dialog_material = 2130903064;
			
			// aapt resource value: 0x7f030019
			public static int design_bottom_sheet_dialog = 2130903065;
			
			// aapt resource value: 0x7f03001a
			public static int design_layout_snackbar = 2130903066;
			
			// aapt resource value: 0x7f03001b
			public static int design_layout_snackbar_include = 2130903067;

			// aapt resource value: 0x7f03001c
			public static int design_layout_tab_icon = 2130903068;

			// aapt resource value: 0x7f03001d
			public static int design_layout_tab_text = 2130903069;
			

			// aapt resource value: 0x7f03001e
			public static int design_menu_item_action_area = 2130903070;

			// aapt resource value: 0x7f03001f
			public static int design_navigation_item = 2130903071;
			
			// aapt resource value: 0x7f030020
			public static int design_navigation_item_header = 2130903072;
			
			// aapt resource value: 0x7f030021
			public static int design_navigation_item_separator = 2130903073;
			
			// aapt resource value: 0x7f030022
			public static int design_navigation_item_subheader = 2130903074;
			
			// aapt resource value: 0x7f030023
			public static int design_navigation_menu = 2130903075;

			// aapt resource value: 0x7f030024
			public static int design_navigation_menu_item = 2130903076;

			// aapt resource value: 0x7f030025
			public static int loading = 2130903077;

			// aapt resource value: 0x7f030026
			public static int loadingimage = 2130903078;

			// aapt resource value: 0x7f030027
			public static int loadingprogress = 2130903079;

			// aapt resource value: 0x7f030028
			public static int mr_chooser_dialog = 2130903080;

			// aapt resource value: 0x7f030029
			public static int mr_chooser_list_item = 2130903081;

			// aapt resource value: 0x7f03002a
			public static int mr_controller_material_dialog_b = 2130903082;

			// aapt resource value: 0x7f03002b
			public static int mr_controller_volume_item = 2130903083;

			// aapt resource value: 0x7f03002c
			public static int mr_playback_control = 2130903084;

			// aapt resource value: 0x7f03002d
			public static int mr_volume_control = 2130903085;

			// aapt resource value: 0x7f03002e
			public static int notification_media_action = 2130903086;

			// aapt resource value: 0x7f03002f
			public static int notification_media_cancel_action = 2130903087;

			// aapt resource value: 0x7f030030
			public static int notification_template_big_media = 2130903088;

			// aapt resource value: 0x7f030031
			public static int notification_template_big_media_narrow = 2130903089;

			// aapt resource value: 0x7f030032
			public static int notification_template_lines = 2130903090;

			// aapt resource value: 0x7f030033
			public static int notification_template_media = 2130903091;

			// aapt resource value: 0x7f030034
			public static int notification_template_part_chronometer = 2130903092;

			// aapt resource value: 0x7f030035
			public static int notification_template_part_time = 2130903093;
			
			// aapt resource value: 0x7f030036
			public static int PercentPickerDialog = 2130903094;
			
			// aapt resource value: 0x7f030037
			public static int place_autocomplete_fragment = 2130903095;
			
			// aapt resource value: 0x7f030038
			public static int place_autocomplete_item_powered_by_google = 2130903096;
			
			// aapt resource value: 0x7f030039
			public static int place_autocomplete_item_prediction = 2130903097;
			
			// aapt resource value: 0x7f03003a
			public static int place_autocomplete_progress = 2130903098;

			// aapt resource value: 0x7f03003b
			public static int select_dialog_item_material = 2130903099;

			// aapt resource value: 0x7f03003c
			public static int select_dialog_multichoice_material = 2130903100;

			// aapt resource value: 0x7f03003d
			public static int select_dialog_singlechoice_material = 2130903101;

			// aapt resource value: 0x7f03003e
			public static int SplashScreen = 2130903102;
			
			// aapt resource value: 0x7f03003f
			public static int support_simple_spinner_dropdown_item = 2130903103;
			
			// aapt resource value: 0x7f030040
			public static int TabLayout = 2130903104;
			
			// aapt resource value: 0x7f030041
			public static int TimePicker = 2130903105;
			
			// aapt resource value: 0x7f030042
			public static int TimePickerDialog = 2130903106;
			
			// aapt resource value: 0x7f030043
			public static int Toolbar = 2130903107;
			
			static Layout() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Layout() {
			}
		}
		
		public class String {
			
			// aapt resource value: 0x7f080030
			public static int abc_action_bar_home_description = 2131230768;
			
			// aapt resource value: 0x7f080031
			public static int abc_action_bar_home_description_format = 2131230769;
			
			// aapt resource value: 0x7f080032
			public static int abc_action_bar_home_subtitle_description_format = 2131230770;
			
			// aapt resource value: 0x7f080033
			public static int abc_action_bar_up_description = 2131230771;
			
			// aapt resource value: 0x7f080034
			public static int abc_action_menu_overflow_description = 2131230772;
			
			// aapt resource value: 0x7f080035
			public static int abc_action_mode_done = 2131230773;
			
			// aapt resource value: 0x7f080036
			public static int abc_activity_chooser_view_see_all = 2131230774;
			
			// aapt resource value: 0x7f080037
			public static int abc_activitychooserview_choose_application = 2131230775;

			// aapt resource value: 0x7f080038
			public static int abc_capital_off = 2131230776;
			
			// aapt resource value: 0x7f080039
			public static int abc_capital_on = 2131230777;
			
			// aapt resource value: 0x7f08003a
			public static int abc_search_hint = 2131230778;
			
			// aapt resource value: 0x7f08003b
			public static int abc_searchview_description_clear = 2131230779;

			// aapt resource value: 0x7f08003c
			public static int abc_searchview_description_query = 2131230780;

			// aapt resource value: 0x7f08003d
			public static int abc_searchview_description_search = 2131230781;
			
			// aapt resource value: 0x7f08003e
			public static int abc_searchview_description_submit = 2131230782;
			
			// aapt resource value: 0x7f08003f
			public static int abc_searchview_description_voice = 2131230783;
			
			// aapt resource value: 0x7f080040
			public static int abc_shareactionprovider_share_with = 2131230784;
			
			// aapt resource value: 0x7f080041
			public static int abc_shareactionprovider_share_with_application = 2131230785;
			
			// aapt resource value: 0x7f080042
			public static int abc_toolbar_collapse_description = 2131230786;
			
			// aapt resource value: 0x7f080044
			public static int appbar_scrolling_view_behavior = 2131230788;
			
			// aapt resource value: 0x7f080003
			public static int auth_google_play_services_client_facebook_display_name = 2131230723;
			
			// aapt resource value: 0x7f080002
			public static int auth_google_play_services_client_google_display_name = 2131230722;
			
			// aapt resource value: 0x7f080045
			public static int bottom_sheet_behavior = 2131230789;
			
			// aapt resource value: 0x7f080046
			public static int character_counter_pattern = 2131230790;

			// aapt resource value: 0x7f08001a
			public static int common_google_play_services_api_unavailable_text = 2131230746;
			
			// aapt resource value: 0x7f08000c
			public static int common_google_play_services_enable_button = 2131230732;
			
			// aapt resource value: 0x7f08000b
			public static int common_google_play_services_enable_text = 2131230731;
			
			// aapt resource value: 0x7f08000a
			public static int common_google_play_services_enable_title = 2131230730;
			
			// aapt resource value: 0x7f080009
			public static int common_google_play_services_install_button = 2131230729;
			
			// aapt resource value: 0x7f080007
			public static int common_google_play_services_install_text_phone = 2131230727;
			
			// aapt resource value: 0x7f080008
			public static int common_google_play_services_install_text_tablet = 2131230728;
			
			// aapt resource value: 0x7f080006
			public static int common_google_play_services_install_title = 2131230726;
			
			// aapt resource value: 0x7f080015
			public static int common_google_play_services_invalid_account_text = 2131230741;
			
			// aapt resource value: 0x7f080014
			public static int common_google_play_services_invalid_account_title = 2131230740;
			

			// aapt resource value: 0x7f080013
			public static int common_google_play_services_network_error_text = 2131230739;
			
			// aapt resource value: 0x7f080012
			public static int common_google_play_services_network_error_title = 2131230738;
			
			// aapt resource value: 0x7f080005
			public static int common_google_play_services_notification_ticker = 2131230725;
			

			// aapt resource value: 0x7f08001e
			public static int common_google_play_services_restricted_profile_text = 2131230750;
			
			// aapt resource value: 0x7f08001d
			public static int common_google_play_services_restricted_profile_title = 2131230749;
			
			// aapt resource value: 0x7f08001c
			public static int common_google_play_services_sign_in_failed_text = 2131230748;

			// aapt resource value: 0x7f08001b
			public static int common_google_play_services_sign_in_failed_title = 2131230747;
			
			// aapt resource value: 0x7f080004
			public static int common_google_play_services_unknown_issue = 2131230724;

			// aapt resource value: 0x7f080017
			public static int common_google_play_services_unsupported_text = 2131230743;
			
			// aapt resource value: 0x7f080016
			public static int common_google_play_services_unsupported_title = 2131230742;
			
			// aapt resource value: 0x7f080018
			public static int common_google_play_services_update_button = 2131230744;
			
			// aapt resource value: 0x7f08000e
			public static int common_google_play_services_update_text = 2131230734;
			
			// aapt resource value: 0x7f08000d
			public static int common_google_play_services_update_title = 2131230733;
			
			// aapt resource value: 0x7f080011
			public static int common_google_play_services_updating_text = 2131230737;

			// aapt resource value: 0x7f080010
			public static int common_google_play_services_updating_title = 2131230736;

			// aapt resource value: 0x7f08000f
			public static int common_google_play_services_wear_update_text = 2131230735;
			
			// aapt resource value: 0x7f080019
			public static int common_open_on_phone = 2131230745;
			
			// aapt resource value: 0x7f08001f
			public static int common_signin_button_text = 2131230751;
			
			// aapt resource value: 0x7f080020
			public static int common_signin_button_text_long = 2131230752;
			
			// aapt resource value: 0x7f080047
			public static int library_name = 2131230791;
			
			// aapt resource value: 0x7f080021
			public static int mr_button_content_description = 2131230753;
			
			// aapt resource value: 0x7f080022
			public static int mr_chooser_searching = 2131230754;
			
			// aapt resource value: 0x7f080023
			public static int mr_chooser_title = 2131230755;
			
			// aapt resource value: 0x7f080024
			public static int mr_controller_casting_screen = 2131230756;
			
			// aapt resource value: 0x7f080025
			public static int mr_controller_close_description = 2131230757;
			
			// aapt resource value: 0x7f080026
			public static int mr_controller_collapse_group = 2131230758;
			
			// aapt resource value: 0x7f080027
			public static int mr_controller_disconnect = 2131230759;
			
			// aapt resource value: 0x7f080028
			public static int mr_controller_expand_group = 2131230760;
			
			// aapt resource value: 0x7f080029
			public static int mr_controller_no_info_available = 2131230761;
			
			// aapt resource value: 0x7f08002a
			public static int mr_controller_no_media_selected = 2131230762;
			
			// aapt resource value: 0x7f08002b
			public static int mr_controller_pause = 2131230763;
			
			// aapt resource value: 0x7f08002c
			public static int mr_controller_play = 2131230764;
			
			// aapt resource value: 0x7f08002d
			public static int mr_controller_stop = 2131230765;
			
			// aapt resource value: 0x7f08002e
			public static int mr_system_route_name = 2131230766;
			
			// aapt resource value: 0x7f08002f
			public static int mr_user_route_category_name = 2131230767;
			
			// aapt resource value: 0x7f080001
			public static int place_autocomplete_clear_button = 2131230721;
			
			// aapt resource value: 0x7f080000
			public static int place_autocomplete_search_hint = 2131230720;

			// aapt resource value: 0x7f080043
			public static int status_bar_notification_info_overflow = 2131230787;
			
			static String() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private String() {
			}
		}
	}
}
#pragma warning restore 1591
