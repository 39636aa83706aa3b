#pragma warning disable 1591

namespace IxroVo.Droid {
    
    
    public partial class Resource {
        
        public partial class Drawable {
            
            public const int abc_ab_share_pack_mtrl_alpha = 2131230726;
            
            public const int abc_action_bar_item_background_material = 2131230727;
            
            public const int abc_btn_borderless_material = 2131230728;
            
            public const int abc_btn_check_material = 2131230729;
            
            public const int abc_btn_check_material_anim = 2131230730;
            
            public const int abc_btn_check_to_on_mtrl_000 = 2131230731;
            
            public const int abc_btn_check_to_on_mtrl_015 = 2131230732;
            
            public const int abc_btn_colored_material = 2131230733;
            
            public const int abc_btn_default_mtrl_shape = 2131230734;
            
            public const int abc_btn_radio_material = 2131230735;
            
            public const int abc_btn_radio_material_anim = 2131230736;
            
            public const int abc_btn_radio_to_on_mtrl_000 = 2131230737;
            
            public const int abc_btn_radio_to_on_mtrl_015 = 2131230738;
            
            public const int abc_btn_switch_to_on_mtrl_00001 = 2131230739;
            
            public const int abc_btn_switch_to_on_mtrl_00012 = 2131230740;
            
            public const int abc_cab_background_internal_bg = 2131230741;
            
            public const int abc_cab_background_top_material = 2131230742;
            
            public const int abc_cab_background_top_mtrl_alpha = 2131230743;
            
            public const int abc_control_background_material = 2131230744;
            
            public const int abc_dialog_material_background = 2131230745;
            
            public const int abc_edit_text_material = 2131230746;
            
            public const int abc_ic_ab_back_material = 2131230747;
            
            public const int abc_ic_arrow_drop_right_black_24dp = 2131230748;
            
            public const int abc_ic_clear_material = 2131230749;
            
            public const int abc_ic_commit_search_api_mtrl_alpha = 2131230750;
            
            public const int abc_ic_go_search_api_material = 2131230751;
            
            public const int abc_ic_menu_copy_mtrl_am_alpha = 2131230752;
            
            public const int abc_ic_menu_cut_mtrl_alpha = 2131230753;
            
            public const int abc_ic_menu_overflow_material = 2131230754;
            
            public const int abc_ic_menu_paste_mtrl_am_alpha = 2131230755;
            
            public const int abc_ic_menu_selectall_mtrl_alpha = 2131230756;
            
            public const int abc_ic_menu_share_mtrl_alpha = 2131230757;
            
            public const int abc_ic_search_api_material = 2131230758;
            
            public const int abc_ic_voice_search_api_material = 2131230759;
            
            public const int abc_item_background_holo_dark = 2131230760;
            
            public const int abc_item_background_holo_light = 2131230761;
            
            public const int abc_list_divider_material = 2131230762;
            
            public const int abc_list_divider_mtrl_alpha = 2131230763;
            
            public const int abc_list_focused_holo = 2131230764;
            
            public const int abc_list_longpressed_holo = 2131230765;
            
            public const int abc_list_pressed_holo_dark = 2131230766;
            
            public const int abc_list_pressed_holo_light = 2131230767;
            
            public const int abc_list_selector_background_transition_holo_dark = 2131230768;
            
            public const int abc_list_selector_background_transition_holo_light = 2131230769;
            
            public const int abc_list_selector_disabled_holo_dark = 2131230770;
            
            public const int abc_list_selector_disabled_holo_light = 2131230771;
            
            public const int abc_list_selector_holo_dark = 2131230772;
            
            public const int abc_list_selector_holo_light = 2131230773;
            
            public const int abc_menu_hardkey_panel_mtrl_mult = 2131230774;
            
            public const int abc_popup_background_mtrl_mult = 2131230775;
            
            public const int abc_ratingbar_indicator_material = 2131230776;
            
            public const int abc_ratingbar_material = 2131230777;
            
            public const int abc_ratingbar_small_material = 2131230778;
            
            public const int abc_scrubber_control_off_mtrl_alpha = 2131230779;
            
            public const int abc_scrubber_control_to_pressed_mtrl_000 = 2131230780;
            
            public const int abc_scrubber_control_to_pressed_mtrl_005 = 2131230781;
            
            public const int abc_scrubber_primary_mtrl_alpha = 2131230782;
            
            public const int abc_scrubber_track_mtrl_alpha = 2131230783;
            
            public const int abc_seekbar_thumb_material = 2131230784;
            
            public const int abc_seekbar_tick_mark_material = 2131230785;
            
            public const int abc_seekbar_track_material = 2131230786;
            
            public const int abc_spinner_mtrl_am_alpha = 2131230787;
            
            public const int abc_spinner_textfield_background_material = 2131230788;
            
            public const int abc_star_black_48dp = 2131230789;
            
            public const int abc_star_half_black_48dp = 2131230790;
            
            public const int abc_switch_thumb_material = 2131230791;
            
            public const int abc_switch_track_mtrl_alpha = 2131230792;
            
            public const int abc_tab_indicator_material = 2131230793;
            
            public const int abc_tab_indicator_mtrl_alpha = 2131230794;
            
            public const int abc_textfield_activated_mtrl_alpha = 2131230799;
            
            public const int abc_textfield_default_mtrl_alpha = 2131230800;
            
            public const int abc_textfield_search_activated_mtrl_alpha = 2131230801;
            
            public const int abc_textfield_search_default_mtrl_alpha = 2131230802;
            
            public const int abc_textfield_search_material = 2131230803;
            
            public const int abc_text_cursor_material = 2131230795;
            
            public const int abc_text_select_handle_left_mtrl = 2131230796;
            
            public const int abc_text_select_handle_middle_mtrl = 2131230797;
            
            public const int abc_text_select_handle_right_mtrl = 2131230798;
            
            public const int abc_vector_test = 2131230804;
            
            public const int avd_hide_password = 2131230805;
            
            public const int avd_show_password = 2131230806;
            
            public const int btn_checkbox_checked_mtrl = 2131230807;
            
            public const int btn_checkbox_checked_to_unchecked_mtrl_animation = 2131230808;
            
            public const int btn_checkbox_unchecked_mtrl = 2131230809;
            
            public const int btn_checkbox_unchecked_to_checked_mtrl_animation = 2131230810;
            
            public const int btn_radio_off_mtrl = 2131230811;
            
            public const int btn_radio_off_to_on_mtrl_animation = 2131230812;
            
            public const int btn_radio_on_mtrl = 2131230813;
            
            public const int btn_radio_on_to_off_mtrl_animation = 2131230814;
            
            public const int cast_abc_scrubber_control_off_mtrl_alpha = 2131230815;
            
            public const int cast_abc_scrubber_control_to_pressed_mtrl_000 = 2131230816;
            
            public const int cast_abc_scrubber_control_to_pressed_mtrl_005 = 2131230817;
            
            public const int cast_abc_scrubber_primary_mtrl_alpha = 2131230818;
            
            public const int cast_album_art_placeholder = 2131230819;
            
            public const int cast_album_art_placeholder_large = 2131230820;
            
            public const int cast_expanded_controller_actionbar_bg_gradient_light = 2131230821;
            
            public const int cast_expanded_controller_bg_gradient_light = 2131230822;
            
            public const int cast_expanded_controller_seekbar_thumb = 2131230823;
            
            public const int cast_expanded_controller_seekbar_track = 2131230824;
            
            public const int cast_ic_expanded_controller_closed_caption = 2131230825;
            
            public const int cast_ic_expanded_controller_forward30 = 2131230826;
            
            public const int cast_ic_expanded_controller_mute = 2131230827;
            
            public const int cast_ic_expanded_controller_pause = 2131230828;
            
            public const int cast_ic_expanded_controller_play = 2131230829;
            
            public const int cast_ic_expanded_controller_rewind30 = 2131230830;
            
            public const int cast_ic_expanded_controller_skip_next = 2131230831;
            
            public const int cast_ic_expanded_controller_skip_previous = 2131230832;
            
            public const int cast_ic_expanded_controller_stop = 2131230833;
            
            public const int cast_ic_mini_controller_closed_caption = 2131230834;
            
            public const int cast_ic_mini_controller_forward30 = 2131230835;
            
            public const int cast_ic_mini_controller_mute = 2131230836;
            
            public const int cast_ic_mini_controller_pause = 2131230837;
            
            public const int cast_ic_mini_controller_pause_large = 2131230838;
            
            public const int cast_ic_mini_controller_play = 2131230839;
            
            public const int cast_ic_mini_controller_play_large = 2131230840;
            
            public const int cast_ic_mini_controller_rewind30 = 2131230841;
            
            public const int cast_ic_mini_controller_skip_next = 2131230842;
            
            public const int cast_ic_mini_controller_skip_prev = 2131230843;
            
            public const int cast_ic_mini_controller_stop = 2131230844;
            
            public const int cast_ic_mini_controller_stop_large = 2131230845;
            
            public const int cast_ic_notification_0 = 2131230846;
            
            public const int cast_ic_notification_1 = 2131230847;
            
            public const int cast_ic_notification_2 = 2131230848;
            
            public const int cast_ic_notification_connecting = 2131230849;
            
            public const int cast_ic_notification_disconnect = 2131230850;
            
            public const int cast_ic_notification_forward = 2131230851;
            
            public const int cast_ic_notification_forward10 = 2131230852;
            
            public const int cast_ic_notification_forward30 = 2131230853;
            
            public const int cast_ic_notification_on = 2131230854;
            
            public const int cast_ic_notification_pause = 2131230855;
            
            public const int cast_ic_notification_play = 2131230856;
            
            public const int cast_ic_notification_rewind = 2131230857;
            
            public const int cast_ic_notification_rewind10 = 2131230858;
            
            public const int cast_ic_notification_rewind30 = 2131230859;
            
            public const int cast_ic_notification_skip_next = 2131230860;
            
            public const int cast_ic_notification_skip_prev = 2131230861;
            
            public const int cast_ic_notification_small_icon = 2131230862;
            
            public const int cast_ic_notification_stop_live_stream = 2131230863;
            
            public const int cast_ic_stop_circle_filled_grey600 = 2131230864;
            
            public const int cast_ic_stop_circle_filled_white = 2131230865;
            
            public const int cast_mini_controller_gradient_light = 2131230866;
            
            public const int cast_mini_controller_progress_drawable = 2131230867;
            
            public const int cast_skip_ad_label_border = 2131230868;
            
            public const int common_full_open_on_phone = 2131230869;
            
            public const int common_google_signin_btn_icon_dark = 2131230870;
            
            public const int common_google_signin_btn_icon_dark_focused = 2131230871;
            
            public const int common_google_signin_btn_icon_dark_normal = 2131230872;
            
            public const int common_google_signin_btn_icon_dark_normal_background = 2131230873;
            
            public const int common_google_signin_btn_icon_disabled = 2131230874;
            
            public const int common_google_signin_btn_icon_light = 2131230875;
            
            public const int common_google_signin_btn_icon_light_focused = 2131230876;
            
            public const int common_google_signin_btn_icon_light_normal = 2131230877;
            
            public const int common_google_signin_btn_icon_light_normal_background = 2131230878;
            
            public const int common_google_signin_btn_text_dark = 2131230879;
            
            public const int common_google_signin_btn_text_dark_focused = 2131230880;
            
            public const int common_google_signin_btn_text_dark_normal = 2131230881;
            
            public const int common_google_signin_btn_text_dark_normal_background = 2131230882;
            
            public const int common_google_signin_btn_text_disabled = 2131230883;
            
            public const int common_google_signin_btn_text_light = 2131230884;
            
            public const int common_google_signin_btn_text_light_focused = 2131230885;
            
            public const int common_google_signin_btn_text_light_normal = 2131230886;
            
            public const int common_google_signin_btn_text_light_normal_background = 2131230887;
            
            public const int demo_button = 2131230888;
            
            public const int demo_textview = 2131230889;
            
            public const int design_fab_background = 2131230890;
            
            public const int design_ic_visibility = 2131230891;
            
            public const int design_ic_visibility_off = 2131230892;
            
            public const int design_password_eye = 2131230893;
            
            public const int design_snackbar_background = 2131230894;
            
            public const int fvp_bar_background = 2131230895;
            
            public const int fvp_fullscreen = 2131230896;
            
            public const int fvp_fullscreen_black = 2131230897;
            
            public const int fvp_fullscreen_exit = 2131230898;
            
            public const int fvp_fullscreen_exit_black = 2131230899;
            
            public const int fvp_fullscreen_exit_white = 2131230900;
            
            public const int fvp_fullscreen_white = 2131230901;
            
            public const int fvp_pause = 2131230902;
            
            public const int fvp_pause_black = 2131230903;
            
            public const int fvp_pause_white = 2131230904;
            
            public const int fvp_play = 2131230905;
            
            public const int fvp_play_black = 2131230906;
            
            public const int fvp_play_white = 2131230907;
            
            public const int fvp_track = 2131230908;
            
            public const int googleg_disabled_color_18 = 2131230909;
            
            public const int googleg_standard_color_18 = 2131230910;
            
            public const int icon_notification = 2131231100;
            
            public const int ic_arrow_down_24dp = 2131230911;
            
            public const int ic_audiotrack_dark = 2131230912;
            
            public const int ic_audiotrack_light = 2131230913;
            
            public const int ic_casting = 2131230914;
            
            public const int ic_checked_checkbox = 2131230915;
            
            public const int ic_clock_black_24dp = 2131230916;
            
            public const int ic_dialog_close_dark = 2131230917;
            
            public const int ic_dialog_close_light = 2131230918;
            
            public const int ic_group_collapse_00 = 2131230919;
            
            public const int ic_group_collapse_01 = 2131230920;
            
            public const int ic_group_collapse_02 = 2131230921;
            
            public const int ic_group_collapse_03 = 2131230922;
            
            public const int ic_group_collapse_04 = 2131230923;
            
            public const int ic_group_collapse_05 = 2131230924;
            
            public const int ic_group_collapse_06 = 2131230925;
            
            public const int ic_group_collapse_07 = 2131230926;
            
            public const int ic_group_collapse_08 = 2131230927;
            
            public const int ic_group_collapse_09 = 2131230928;
            
            public const int ic_group_collapse_10 = 2131230929;
            
            public const int ic_group_collapse_11 = 2131230930;
            
            public const int ic_group_collapse_12 = 2131230931;
            
            public const int ic_group_collapse_13 = 2131230932;
            
            public const int ic_group_collapse_14 = 2131230933;
            
            public const int ic_group_collapse_15 = 2131230934;
            
            public const int ic_group_expand_00 = 2131230935;
            
            public const int ic_group_expand_01 = 2131230936;
            
            public const int ic_group_expand_02 = 2131230937;
            
            public const int ic_group_expand_03 = 2131230938;
            
            public const int ic_group_expand_04 = 2131230939;
            
            public const int ic_group_expand_05 = 2131230940;
            
            public const int ic_group_expand_06 = 2131230941;
            
            public const int ic_group_expand_07 = 2131230942;
            
            public const int ic_group_expand_08 = 2131230943;
            
            public const int ic_group_expand_09 = 2131230944;
            
            public const int ic_group_expand_10 = 2131230945;
            
            public const int ic_group_expand_11 = 2131230946;
            
            public const int ic_group_expand_12 = 2131230947;
            
            public const int ic_group_expand_13 = 2131230948;
            
            public const int ic_group_expand_14 = 2131230949;
            
            public const int ic_group_expand_15 = 2131230950;
            
            public const int ic_keyboard_black_24dp = 2131230951;
            
            public const int ic_media_pause_dark = 2131230952;
            
            public const int ic_media_pause_light = 2131230953;
            
            public const int ic_media_play_dark = 2131230954;
            
            public const int ic_media_play_light = 2131230955;
            
            public const int ic_media_stop_dark = 2131230956;
            
            public const int ic_media_stop_light = 2131230957;
            
            public const int ic_mr_button_connected_00_dark = 2131230958;
            
            public const int ic_mr_button_connected_00_light = 2131230959;
            
            public const int ic_mr_button_connected_01_dark = 2131230960;
            
            public const int ic_mr_button_connected_01_light = 2131230961;
            
            public const int ic_mr_button_connected_02_dark = 2131230962;
            
            public const int ic_mr_button_connected_02_light = 2131230963;
            
            public const int ic_mr_button_connected_03_dark = 2131230964;
            
            public const int ic_mr_button_connected_03_light = 2131230965;
            
            public const int ic_mr_button_connected_04_dark = 2131230966;
            
            public const int ic_mr_button_connected_04_light = 2131230967;
            
            public const int ic_mr_button_connected_05_dark = 2131230968;
            
            public const int ic_mr_button_connected_05_light = 2131230969;
            
            public const int ic_mr_button_connected_06_dark = 2131230970;
            
            public const int ic_mr_button_connected_06_light = 2131230971;
            
            public const int ic_mr_button_connected_07_dark = 2131230972;
            
            public const int ic_mr_button_connected_07_light = 2131230973;
            
            public const int ic_mr_button_connected_08_dark = 2131230974;
            
            public const int ic_mr_button_connected_08_light = 2131230975;
            
            public const int ic_mr_button_connected_09_dark = 2131230976;
            
            public const int ic_mr_button_connected_09_light = 2131230977;
            
            public const int ic_mr_button_connected_10_dark = 2131230978;
            
            public const int ic_mr_button_connected_10_light = 2131230979;
            
            public const int ic_mr_button_connected_11_dark = 2131230980;
            
            public const int ic_mr_button_connected_11_light = 2131230981;
            
            public const int ic_mr_button_connected_12_dark = 2131230982;
            
            public const int ic_mr_button_connected_12_light = 2131230983;
            
            public const int ic_mr_button_connected_13_dark = 2131230984;
            
            public const int ic_mr_button_connected_13_light = 2131230985;
            
            public const int ic_mr_button_connected_14_dark = 2131230986;
            
            public const int ic_mr_button_connected_14_light = 2131230987;
            
            public const int ic_mr_button_connected_15_dark = 2131230988;
            
            public const int ic_mr_button_connected_15_light = 2131230989;
            
            public const int ic_mr_button_connected_16_dark = 2131230990;
            
            public const int ic_mr_button_connected_16_light = 2131230991;
            
            public const int ic_mr_button_connected_17_dark = 2131230992;
            
            public const int ic_mr_button_connected_17_light = 2131230993;
            
            public const int ic_mr_button_connected_18_dark = 2131230994;
            
            public const int ic_mr_button_connected_18_light = 2131230995;
            
            public const int ic_mr_button_connected_19_dark = 2131230996;
            
            public const int ic_mr_button_connected_19_light = 2131230997;
            
            public const int ic_mr_button_connected_20_dark = 2131230998;
            
            public const int ic_mr_button_connected_20_light = 2131230999;
            
            public const int ic_mr_button_connected_21_dark = 2131231000;
            
            public const int ic_mr_button_connected_21_light = 2131231001;
            
            public const int ic_mr_button_connected_22_dark = 2131231002;
            
            public const int ic_mr_button_connected_22_light = 2131231003;
            
            public const int ic_mr_button_connected_23_dark = 2131231004;
            
            public const int ic_mr_button_connected_23_light = 2131231005;
            
            public const int ic_mr_button_connected_24_dark = 2131231006;
            
            public const int ic_mr_button_connected_24_light = 2131231007;
            
            public const int ic_mr_button_connected_25_dark = 2131231008;
            
            public const int ic_mr_button_connected_25_light = 2131231009;
            
            public const int ic_mr_button_connected_26_dark = 2131231010;
            
            public const int ic_mr_button_connected_26_light = 2131231011;
            
            public const int ic_mr_button_connected_27_dark = 2131231012;
            
            public const int ic_mr_button_connected_27_light = 2131231013;
            
            public const int ic_mr_button_connected_28_dark = 2131231014;
            
            public const int ic_mr_button_connected_28_light = 2131231015;
            
            public const int ic_mr_button_connected_29_dark = 2131231016;
            
            public const int ic_mr_button_connected_29_light = 2131231017;
            
            public const int ic_mr_button_connected_30_dark = 2131231018;
            
            public const int ic_mr_button_connected_30_light = 2131231019;
            
            public const int ic_mr_button_connecting_00_dark = 2131231020;
            
            public const int ic_mr_button_connecting_00_light = 2131231021;
            
            public const int ic_mr_button_connecting_01_dark = 2131231022;
            
            public const int ic_mr_button_connecting_01_light = 2131231023;
            
            public const int ic_mr_button_connecting_02_dark = 2131231024;
            
            public const int ic_mr_button_connecting_02_light = 2131231025;
            
            public const int ic_mr_button_connecting_03_dark = 2131231026;
            
            public const int ic_mr_button_connecting_03_light = 2131231027;
            
            public const int ic_mr_button_connecting_04_dark = 2131231028;
            
            public const int ic_mr_button_connecting_04_light = 2131231029;
            
            public const int ic_mr_button_connecting_05_dark = 2131231030;
            
            public const int ic_mr_button_connecting_05_light = 2131231031;
            
            public const int ic_mr_button_connecting_06_dark = 2131231032;
            
            public const int ic_mr_button_connecting_06_light = 2131231033;
            
            public const int ic_mr_button_connecting_07_dark = 2131231034;
            
            public const int ic_mr_button_connecting_07_light = 2131231035;
            
            public const int ic_mr_button_connecting_08_dark = 2131231036;
            
            public const int ic_mr_button_connecting_08_light = 2131231037;
            
            public const int ic_mr_button_connecting_09_dark = 2131231038;
            
            public const int ic_mr_button_connecting_09_light = 2131231039;
            
            public const int ic_mr_button_connecting_10_dark = 2131231040;
            
            public const int ic_mr_button_connecting_10_light = 2131231041;
            
            public const int ic_mr_button_connecting_11_dark = 2131231042;
            
            public const int ic_mr_button_connecting_11_light = 2131231043;
            
            public const int ic_mr_button_connecting_12_dark = 2131231044;
            
            public const int ic_mr_button_connecting_12_light = 2131231045;
            
            public const int ic_mr_button_connecting_13_dark = 2131231046;
            
            public const int ic_mr_button_connecting_13_light = 2131231047;
            
            public const int ic_mr_button_connecting_14_dark = 2131231048;
            
            public const int ic_mr_button_connecting_14_light = 2131231049;
            
            public const int ic_mr_button_connecting_15_dark = 2131231050;
            
            public const int ic_mr_button_connecting_15_light = 2131231051;
            
            public const int ic_mr_button_connecting_16_dark = 2131231052;
            
            public const int ic_mr_button_connecting_16_light = 2131231053;
            
            public const int ic_mr_button_connecting_17_dark = 2131231054;
            
            public const int ic_mr_button_connecting_17_light = 2131231055;
            
            public const int ic_mr_button_connecting_18_dark = 2131231056;
            
            public const int ic_mr_button_connecting_18_light = 2131231057;
            
            public const int ic_mr_button_connecting_19_dark = 2131231058;
            
            public const int ic_mr_button_connecting_19_light = 2131231059;
            
            public const int ic_mr_button_connecting_20_dark = 2131231060;
            
            public const int ic_mr_button_connecting_20_light = 2131231061;
            
            public const int ic_mr_button_connecting_21_dark = 2131231062;
            
            public const int ic_mr_button_connecting_21_light = 2131231063;
            
            public const int ic_mr_button_connecting_22_dark = 2131231064;
            
            public const int ic_mr_button_connecting_22_light = 2131231065;
            
            public const int ic_mr_button_connecting_23_dark = 2131231066;
            
            public const int ic_mr_button_connecting_23_light = 2131231067;
            
            public const int ic_mr_button_connecting_24_dark = 2131231068;
            
            public const int ic_mr_button_connecting_24_light = 2131231069;
            
            public const int ic_mr_button_connecting_25_dark = 2131231070;
            
            public const int ic_mr_button_connecting_25_light = 2131231071;
            
            public const int ic_mr_button_connecting_26_dark = 2131231072;
            
            public const int ic_mr_button_connecting_26_light = 2131231073;
            
            public const int ic_mr_button_connecting_27_dark = 2131231074;
            
            public const int ic_mr_button_connecting_27_light = 2131231075;
            
            public const int ic_mr_button_connecting_28_dark = 2131231076;
            
            public const int ic_mr_button_connecting_28_light = 2131231077;
            
            public const int ic_mr_button_connecting_29_dark = 2131231078;
            
            public const int ic_mr_button_connecting_29_light = 2131231079;
            
            public const int ic_mr_button_connecting_30_dark = 2131231080;
            
            public const int ic_mr_button_connecting_30_light = 2131231081;
            
            public const int ic_mr_button_disabled_dark = 2131231082;
            
            public const int ic_mr_button_disabled_light = 2131231083;
            
            public const int ic_mr_button_disconnected_dark = 2131231084;
            
            public const int ic_mr_button_disconnected_light = 2131231085;
            
            public const int ic_mr_button_grey = 2131231086;
            
            public const int ic_mtrl_checked_circle = 2131231087;
            
            public const int ic_mtrl_chip_checked_black = 2131231088;
            
            public const int ic_mtrl_chip_checked_circle = 2131231089;
            
            public const int ic_mtrl_chip_close_circle = 2131231090;
            
            public const int ic_unchecked_checkbox = 2131231091;
            
            public const int ic_vol_mute = 2131231092;
            
            public const int ic_vol_type_speaker_dark = 2131231093;
            
            public const int ic_vol_type_speaker_group_dark = 2131231094;
            
            public const int ic_vol_type_speaker_group_light = 2131231095;
            
            public const int ic_vol_type_speaker_light = 2131231096;
            
            public const int ic_vol_type_tv_dark = 2131231097;
            
            public const int ic_vol_type_tv_light = 2131231098;
            
            public const int ic_vol_unmute = 2131231099;
            
            public const int material_cursor_drawable = 2131231101;
            
            public const int material_ic_calendar_black_24dp = 2131231102;
            
            public const int material_ic_clear_black_24dp = 2131231103;
            
            public const int material_ic_edit_black_24dp = 2131231104;
            
            public const int material_ic_keyboard_arrow_left_black_24dp = 2131231105;
            
            public const int material_ic_keyboard_arrow_next_black_24dp = 2131231106;
            
            public const int material_ic_keyboard_arrow_previous_black_24dp = 2131231107;
            
            public const int material_ic_keyboard_arrow_right_black_24dp = 2131231108;
            
            public const int material_ic_menu_arrow_down_black_24dp = 2131231109;
            
            public const int material_ic_menu_arrow_up_black_24dp = 2131231110;
            
            public const int mr_button_connected_dark = 2131231111;
            
            public const int mr_button_connected_light = 2131231112;
            
            public const int mr_button_connecting_dark = 2131231113;
            
            public const int mr_button_connecting_light = 2131231114;
            
            public const int mr_button_dark = 2131231115;
            
            public const int mr_button_dark_static = 2131231116;
            
            public const int mr_button_light = 2131231117;
            
            public const int mr_button_light_static = 2131231118;
            
            public const int mr_cast_checkbox = 2131231119;
            
            public const int mr_cast_group_seekbar_track = 2131231120;
            
            public const int mr_cast_mute_button = 2131231121;
            
            public const int mr_cast_route_seekbar_track = 2131231122;
            
            public const int mr_cast_stop = 2131231123;
            
            public const int mr_cast_thumb = 2131231124;
            
            public const int mr_dialog_close_dark = 2131231125;
            
            public const int mr_dialog_close_light = 2131231126;
            
            public const int mr_dialog_material_background_dark = 2131231127;
            
            public const int mr_dialog_material_background_light = 2131231128;
            
            public const int mr_group_collapse = 2131231129;
            
            public const int mr_group_expand = 2131231130;
            
            public const int mr_media_pause_dark = 2131231131;
            
            public const int mr_media_pause_light = 2131231132;
            
            public const int mr_media_play_dark = 2131231133;
            
            public const int mr_media_play_light = 2131231134;
            
            public const int mr_media_stop_dark = 2131231135;
            
            public const int mr_media_stop_light = 2131231136;
            
            public const int mr_vol_type_audiotrack_dark = 2131231137;
            
            public const int mr_vol_type_audiotrack_light = 2131231138;
            
            public const int mtrl_dialog_background = 2131231139;
            
            public const int mtrl_dropdown_arrow = 2131231140;
            
            public const int mtrl_ic_arrow_drop_down = 2131231141;
            
            public const int mtrl_ic_arrow_drop_up = 2131231142;
            
            public const int mtrl_ic_cancel = 2131231143;
            
            public const int mtrl_ic_error = 2131231144;
            
            public const int mtrl_navigation_bar_item_background = 2131231145;
            
            public const int mtrl_popupmenu_background = 2131231146;
            
            public const int mtrl_popupmenu_background_dark = 2131231147;
            
            public const int mtrl_tabs_default_indicator = 2131231148;
            
            public const int navigation_empty_icon = 2131231149;
            
            public const int notification_action_background = 2131231150;
            
            public const int notification_bg = 2131231151;
            
            public const int notification_bg_low = 2131231152;
            
            public const int notification_bg_low_normal = 2131231153;
            
            public const int notification_bg_low_pressed = 2131231154;
            
            public const int notification_bg_normal = 2131231155;
            
            public const int notification_bg_normal_pressed = 2131231156;
            
            public const int notification_icon_background = 2131231157;
            
            public const int notification_template_icon_bg = 2131231158;
            
            public const int notification_template_icon_low_bg = 2131231159;
            
            public const int notification_tile_bg = 2131231160;
            
            public const int notify_panel_notification_icon_bg = 2131231161;
            
            public const int preference_list_divider_material = 2131231162;
            
            public const int quantum_ic_art_track_grey600_48 = 2131231163;
            
            public const int quantum_ic_bigtop_updates_white_24 = 2131231164;
            
            public const int quantum_ic_cast_connected_white_24 = 2131231165;
            
            public const int quantum_ic_cast_white_36 = 2131231166;
            
            public const int quantum_ic_clear_white_24 = 2131231167;
            
            public const int quantum_ic_closed_caption_grey600_36 = 2131231168;
            
            public const int quantum_ic_closed_caption_white_36 = 2131231169;
            
            public const int quantum_ic_forward_10_white_24 = 2131231170;
            
            public const int quantum_ic_forward_30_grey600_36 = 2131231171;
            
            public const int quantum_ic_forward_30_white_24 = 2131231172;
            
            public const int quantum_ic_forward_30_white_36 = 2131231173;
            
            public const int quantum_ic_keyboard_arrow_down_white_36 = 2131231174;
            
            public const int quantum_ic_pause_circle_filled_grey600_36 = 2131231175;
            
            public const int quantum_ic_pause_circle_filled_white_36 = 2131231176;
            
            public const int quantum_ic_pause_grey600_36 = 2131231177;
            
            public const int quantum_ic_pause_grey600_48 = 2131231178;
            
            public const int quantum_ic_pause_white_24 = 2131231179;
            
            public const int quantum_ic_play_arrow_grey600_36 = 2131231180;
            
            public const int quantum_ic_play_arrow_grey600_48 = 2131231181;
            
            public const int quantum_ic_play_arrow_white_24 = 2131231182;
            
            public const int quantum_ic_play_circle_filled_grey600_36 = 2131231183;
            
            public const int quantum_ic_play_circle_filled_white_36 = 2131231184;
            
            public const int quantum_ic_refresh_white_24 = 2131231185;
            
            public const int quantum_ic_replay_10_white_24 = 2131231186;
            
            public const int quantum_ic_replay_30_grey600_36 = 2131231187;
            
            public const int quantum_ic_replay_30_white_24 = 2131231188;
            
            public const int quantum_ic_replay_30_white_36 = 2131231189;
            
            public const int quantum_ic_replay_white_24 = 2131231190;
            
            public const int quantum_ic_skip_next_grey600_36 = 2131231191;
            
            public const int quantum_ic_skip_next_white_24 = 2131231192;
            
            public const int quantum_ic_skip_next_white_36 = 2131231193;
            
            public const int quantum_ic_skip_previous_grey600_36 = 2131231194;
            
            public const int quantum_ic_skip_previous_white_24 = 2131231195;
            
            public const int quantum_ic_skip_previous_white_36 = 2131231196;
            
            public const int quantum_ic_stop_grey600_36 = 2131231197;
            
            public const int quantum_ic_stop_grey600_48 = 2131231198;
            
            public const int quantum_ic_stop_white_24 = 2131231199;
            
            public const int quantum_ic_volume_off_grey600_36 = 2131231200;
            
            public const int quantum_ic_volume_off_white_36 = 2131231201;
            
            public const int quantum_ic_volume_up_grey600_36 = 2131231202;
            
            public const int quantum_ic_volume_up_white_36 = 2131231203;
            
            public const int segmented_control_background = 2131231204;
            
            public const int segmented_control_first_background = 2131231205;
            
            public const int segmented_control_last_background = 2131231206;
            
            public const int splash = 2131231207;
            
            public const int splash_background = 2131231208;
            
            public const int test_custom_background = 2131231209;
            
            public const int tooltip_frame_dark = 2131231210;
            
            public const int tooltip_frame_light = 2131231211;
            
            static Drawable() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Drawable() {
            }
        }
    }
}
#pragma warning restore 1591
