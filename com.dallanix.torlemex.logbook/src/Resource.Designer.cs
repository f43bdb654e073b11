#pragma warning disable 1591

namespace com.dallanix.torlemex.logbook {
	
	
	public partial class Resource {
		
		public class Attribute {
			
			public const int imageTextColor = 2130903278;
			
			public const int imageTextPosition = 2130903279;
			
			public const int showText = 2130903386;
			
			public const int srcImage = 2130903403;
			
			public const int srcImageDisabled = 2130903405;
			
			public const int text = 2130903448;
			
			static Attribute() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Attribute() {
			}
		}
		
		public class Drawable {
			
			public const int logo = 2131165184;
			
			public const int rt_logo = 2131165185;
			
			public const int RT_Logo_Relaxed_SMALL = 2131165186;
			
			public const int rtappicon = 2131165187;
			
			public const int signaturedefault = 2131165188;
			
			public const int TorleMex = 2131165189;
			
			static Drawable() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Drawable() {
			}
		}
		
		public partial class Styleable {
			
			public static int[] ActionBar;
			
			public static int[] ActionBarLayout;
			
			public static int[] ActionMenuItemView;
			
			public static int[] ActionMenuView;
			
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
			
			public static int[] BackgroundStyle;
			
			public static int[] BottomNavigationView;
			
			public static int[] BottomSheetBehavior_Layout;
			
			public static int[] ButtonBarLayout;
			
			public static int[] CheckBoxPreference;
			
			public static int[] CollapsingToolbarLayout;
			
			public static int[] CollapsingToolbarLayout_Layout;
			
			public static int[] ColorStateListItem;
			
			public static int[] CompoundButton;
			
			public static int[] CoordinatorLayout;
			
			public static int[] CoordinatorLayout_Layout;
			
			public static int[] DesignTheme;
			
			public static int[] DialogPreference;
			
			public static int[] DrawerArrowToggle;
			
			public static int[] FloatingActionButton;
			
			public static int[] FloatingActionButton_Behavior_Layout;
			
			public static int[] FontFamily;
			
			public static int[] FontFamilyFont;
			
			public static int[] ForegroundLinearLayout;
			
			public static int[] LinearLayoutCompat;
			
			public static int[] LinearLayoutCompat_Layout;
			
			public static int[] ListPopupWindow;
			
			public static int[] ListPreference;
			
			public static int[] LoadingImageView;
			
			public static int[] MapAttrs;
			
			public static int[] MenuGroup;
			
			public static int[] MenuItem;
			
			public static int[] MenuView;
			
			public static int[] MultiSelectListPreference;
			
			public static int[] MvxBinding;
			
			public static int[] MvxControl;
			
			public static int[] MvxExpandableListView;
			
			public static int[] MvxImageView;
			
			public static int[] MvxListView;
			
			public static int[] MvxRecyclerView;
			
			public static int[] NavigationView;
			
			public static int[] PopupWindow;
			
			public static int[] PopupWindowBackgroundState;
			
			public static int[] Preference;
			
			public static int[] PreferenceFragmentCompat;
			
			public static int[] PreferenceGroup;
			
			public static int[] PreferenceImageView;
			
			public static int[] PreferenceTheme;
			
			public static int[] ProgressWheel;
			
			public static int[] RecycleListView;
			
			public static int[] RecyclerView;
			
			public static int[] RTImageButton;
			
			public static int[] ScrimInsetsFrameLayout;
			
			public static int[] ScrollingViewBehavior_Layout;
			
			public static int[] SearchView;
			
			public static int[] SeekBarPreference;
			
			public static int[] SignaturePadView;
			
			public static int[] SignInButton;
			
			public static int[] SnackbarLayout;
			
			public static int[] Spinner;
			
			public static int[] SwitchCompat;
			
			public static int[] SwitchPreferenceCompat;
			
			public static int[] TabItem;
			
			public static int[] TabLayout;
			
			public static int[] TextAppearance;
			
			public static int[] TextInputLayout;
			
			public static int[] Toolbar;
			
			public static int[] View;
			
			public static int[] ViewBackgroundHelper;
			
			public static int[] ViewStubCompat;
			
		}
		
		public class Id {
			
			public const int action0 = 2131230732;
			
			public const int actions = 2131230750;
			
			public const int action_bar = 2131230733;
			
			public const int action_bar_activity_content = 2131230734;
			
			public const int action_bar_container = 2131230735;
			
			public const int action_bar_root = 2131230736;
			
			public const int action_bar_spinner = 2131230737;
			
			public const int action_bar_subtitle = 2131230738;
			
			public const int action_bar_title = 2131230739;
			
			public const int action_container = 2131230740;
			
			public const int action_context_bar = 2131230741;
			
			public const int action_divider = 2131230742;
			
			public const int action_image = 2131230743;
			
			public const int action_menu_divider = 2131230744;
			
			public const int action_menu_presenter = 2131230745;
			
			public const int action_mode_bar = 2131230746;
			
			public const int action_mode_bar_stub = 2131230747;
			
			public const int action_mode_close_button = 2131230748;
			
			public const int action_text = 2131230749;
			
			public const int activity_chooser_view_content = 2131230751;
			
			public const int add = 2131230752;
			
			public const int adjust_height = 2131230753;
			
			public const int adjust_width = 2131230754;
			
			public const int alertTitle = 2131230755;
			
			public const int all = 2131230756;
			
			public const int ALT = 2131230720;
			
			public const int always = 2131230757;
			
			public const int areasContainer = 2131230758;
			
			public const int ass_number = 2131230759;
			
			public const int ass_servicetype = 2131230760;
			
			public const int async = 2131230761;
			
			public const int auto = 2131230762;
			
			public const int background_image = 2131230763;
			
			public const int beginning = 2131230764;
			
			public const int blocking = 2131230765;
			
			public const int bottom = 2131230766;
			
			public const int button1 = 2131230767;
			
			public const int button2 = 2131230768;
			
			public const int button3 = 2131230769;
			
			public const int button4 = 2131230770;
			
			public const int button5 = 2131230771;
			
			public const int buttonLabel = 2131230772;
			
			public const int buttonPanel = 2131230773;
			
			public const int cancel_action = 2131230774;
			
			public const int caption = 2131230775;
			
			public const int center = 2131230776;
			
			public const int center_horizontal = 2131230777;
			
			public const int center_vertical = 2131230778;
			
			public const int chartParent = 2131230779;
			
			public const int checkbox = 2131230781;
			
			public const int checkBox1 = 2131230780;
			
			public const int chronometer = 2131230782;
			
			public const int clear_label = 2131230783;
			
			public const int clip_horizontal = 2131230784;
			
			public const int clip_vertical = 2131230785;
			
			public const int collapseActionView = 2131230786;
			
			public const int colorBox = 2131230787;
			
			public const int container = 2131230788;
			
			public const int contentPanel = 2131230789;
			
			public const int coordinator = 2131230790;
			
			public const int DallanixRTLogo = 2131230722;
			
			public const int CTRL = 2131230721;
			
			public const int custom = 2131230791;
			
			public const int customPanel = 2131230792;
			
			public const int dark = 2131230793;
			
			public const int decor_content_parent = 2131230794;
			
			public const int default_activity_button = 2131230795;
			
			public const int description = 2131230796;
			
			public const int design_bottom_sheet = 2131230797;
			
			public const int design_menu_item_action_area = 2131230798;
			
			public const int design_menu_item_action_area_stub = 2131230799;
			
			public const int design_menu_item_text = 2131230800;
			
			public const int design_navigation_view = 2131230801;
			
			public const int deviceList = 2131230802;
			
			public const int deviceTypeContainer = 2131230803;
			
			public const int disableHome = 2131230804;
			
			public const int editText1 = 2131230805;
			
			public const int editText2 = 2131230806;
			
			public const int edit_query = 2131230807;
			
			public const int end = 2131230808;
			
			public const int end_padder = 2131230809;
			
			public const int enterAlways = 2131230810;
			
			public const int enterAlwaysCollapsed = 2131230811;
			
			public const int exitUntilCollapsed = 2131230812;
			
			public const int expanded_menu = 2131230814;
			
			public const int expand_activities_button = 2131230813;
			
			public const int fill = 2131230815;
			
			public const int fill_horizontal = 2131230816;
			
			public const int fill_vertical = 2131230817;
			
			public const int @fixed = 2131230818;
			
			public const int forever = 2131230819;
			
			public const int FUNCTION = 2131230723;
			
			public const int ghost_view = 2131230820;
			
			public const int graph = 2131230821;
			
			public const int gridLayout1 = 2131230822;
			
			public const int home = 2131230823;
			
			public const int homeAsUp = 2131230824;
			
			public const int horizontalScrollView1 = 2131230825;
			
			public const int hybrid = 2131230826;
			
			public const int icon = 2131230827;
			
			public const int icon_frame = 2131230828;
			
			public const int icon_group = 2131230829;
			
			public const int icon_only = 2131230830;
			
			public const int ifRoom = 2131230831;
			
			public const int image = 2131230832;
			
			public const int imageButton = 2131230833;
			
			public const int imageView1 = 2131230834;
			
			public const int imageView2 = 2131230835;
			
			public const int imageView3 = 2131230836;
			
			public const int info = 2131230837;
			
			public const int italic = 2131230838;
			
			public const int items2 = 2131230840;
			
			public const int item_touch_helper_previous_elevation = 2131230839;
			
			public const int largeLabel = 2131230841;
			
			public const int left = 2131230842;
			
			public const int leftMenu = 2131230843;
			
			public const int light = 2131230844;
			
			public const int line1 = 2131230845;
			
			public const int line3 = 2131230846;
			
			public const int linearLayout1 = 2131230847;
			
			public const int linearLayout10 = 2131230848;
			
			public const int linearLayout11 = 2131230849;
			
			public const int linearLayout12 = 2131230850;
			
			public const int linearLayout13 = 2131230851;
			
			public const int linearLayout14 = 2131230852;
			
			public const int linearLayout15 = 2131230853;
			
			public const int linearLayout16 = 2131230854;
			
			public const int linearLayout17 = 2131230855;
			
			public const int linearLayout18 = 2131230856;
			
			public const int linearLayout2 = 2131230857;
			
			public const int linearLayout3 = 2131230858;
			
			public const int linearLayout4 = 2131230859;
			
			public const int linearLayout5 = 2131230860;
			
			public const int linearLayout6 = 2131230861;
			
			public const int linearLayout7 = 2131230862;
			
			public const int linearLayout8 = 2131230863;
			
			public const int linearLayout9 = 2131230864;
			
			public const int linearLayout99 = 2131230865;
			
			public const int list = 2131230866;
			
			public const int list1 = 2131230867;
			
			public const int listMode = 2131230868;
			
			public const int listView5 = 2131230869;
			
			public const int list_item = 2131230870;
			
			public const int loadingImage = 2131230871;
			
			public const int loadingProgressBar = 2131230872;
			
			public const int loadingProgressWheel = 2131230873;
			
			public const int locate = 2131230874;
			
			public const int main = 2131230875;
			
			public const int map = 2131230876;
			
			public const int masked = 2131230877;
			
			public const int media_actions = 2131230878;
			
			public const int message = 2131230879;
			
			public const int META = 2131230724;
			
			public const int middle = 2131230880;
			
			public const int mini = 2131230881;
			
			public const int multiply = 2131230882;
			
			public const int MvvmCrossTagId = 2131230725;
			
			public const int MvxBindingTagUnique = 2131230726;
			
			public const int mvxRadioGroup1 = 2131230886;
			
			public const int mvx_MvxSpinner1 = 2131230883;
			
			public const int mvx_MvxSpinner2 = 2131230884;
			
			public const int mvx_MvxSpinner3 = 2131230885;
			
			public const int name = 2131230887;
			
			public const int navigation_header_container = 2131230888;
			
			public const int never = 2131230889;
			
			public const int none = 2131230890;
			
			public const int normal = 2131230891;
			
			public const int notification_background = 2131230892;
			
			public const int notification_main_column = 2131230893;
			
			public const int notification_main_column_container = 2131230894;
			
			public const int parallax = 2131230895;
			
			public const int parentPanel = 2131230896;
			
			public const int parent_matrix = 2131230897;
			
			public const int pdfMap = 2131230898;
			
			public const int pdfviewctrl = 2131230899;
			
			public const int pin = 2131230900;
			
			public const int progress_circular = 2131230901;
			
			public const int progress_horizontal = 2131230902;
			
			public const int radio = 2131230903;
			
			public const int torleMex_Mobile_Android_RTImageButton1 = 2131230904;
			
			public const int torleMex_Mobile_Android_RTImageButton2 = 2131230905;
			
			public const int referencelabel = 2131230906;
			
			public const int right = 2131230907;
			
			public const int rightMenu = 2131230908;
			
			public const int right_icon = 2131230909;
			
			public const int right_side = 2131230910;
			
			public const int rl1 = 2131230911;
			
			public const int RTImageButton1 = 2131230727;
			
			public const int RTImageButton2 = 2131230728;
			
			public const int RTImageButton3 = 2131230729;
			
			public const int satellite = 2131230912;
			
			public const int save_image_matrix = 2131230913;
			
			public const int save_non_transition_alpha = 2131230914;
			
			public const int save_scale_type = 2131230915;
			
			public const int screen = 2131230916;
			
			public const int scroll = 2131230917;
			
			public const int scrollable = 2131230923;
			
			public const int scrollIndicatorDown = 2131230918;
			
			public const int scrollIndicatorUp = 2131230919;
			
			public const int scrollView = 2131230920;
			
			public const int scrollView1 = 2131230921;
			
			public const int scrollView2 = 2131230922;
			
			public const int search_badge = 2131230924;
			
			public const int search_bar = 2131230925;
			
			public const int search_button = 2131230926;
			
			public const int search_close_btn = 2131230927;
			
			public const int search_edit_frame = 2131230928;
			
			public const int search_go_btn = 2131230929;
			
			public const int search_mag_icon = 2131230930;
			
			public const int search_plate = 2131230931;
			
			public const int search_src_text = 2131230932;
			
			public const int search_voice_btn = 2131230933;
			
			public const int seekbar = 2131230934;
			
			public const int seekbar_value = 2131230935;
			
			public const int select_dialog_listview = 2131230936;
			
			public const int SHIFT = 2131230730;
			
			public const int shortcut = 2131230937;
			
			public const int showCustom = 2131230938;
			
			public const int showHome = 2131230939;
			
			public const int showOnMapCheck = 2131230940;
			
			public const int showTitle = 2131230941;
			
			public const int signature = 2131230942;
			
			public const int signatureClient = 2131230943;
			
			public const int signatureTech = 2131230944;
			
			public const int signature_canvas = 2131230945;
			
			public const int signature_line = 2131230946;
			
			public const int signature_prompt = 2131230947;
			
			public const int siteList = 2131230948;
			
			public const int smallLabel = 2131230949;
			
			public const int snackbar_action = 2131230950;
			
			public const int snackbar_text = 2131230951;
			
			public const int snap = 2131230952;
			
			public const int spacer = 2131230953;
			
			public const int spinner = 2131230954;
			
			public const int split_action_bar = 2131230955;
			
			public const int src_atop = 2131230956;
			
			public const int src_in = 2131230957;
			
			public const int src_over = 2131230958;
			
			public const int standard = 2131230959;
			
			public const int start = 2131230960;
			
			public const int status_bar_latest_event_content = 2131230961;
			
			public const int submenuarrow = 2131230962;
			
			public const int submit_area = 2131230963;
			
			public const int switchWidget = 2131230964;
			
			public const int SYM = 2131230731;
			
			public const int tableLayout1 = 2131230966;
			
			public const int tableLayout2 = 2131230967;
			
			public const int tableRow1 = 2131230968;
			
			public const int tableRow2 = 2131230969;
			
			public const int tableRow3 = 2131230970;
			
			public const int tableRow4 = 2131230971;
			
			public const int tableRow5 = 2131230972;
			
			public const int tableRow6 = 2131230973;
			
			public const int tableRow7 = 2131230974;
			
			public const int tabMode = 2131230965;
			
			public const int tag_transition_group = 2131230975;
			
			public const int target = 2131230976;
			
			public const int terrain = 2131230977;
			
			public const int text = 2131230978;
			
			public const int text2 = 2131230979;
			
			public const int textinput_counter = 2131231002;
			
			public const int textinput_error = 2131231003;
			
			public const int textSpacerNoButtons = 2131230980;
			
			public const int textSpacerNoTitle = 2131230981;
			
			public const int textView1 = 2131230982;
			
			public const int textView10 = 2131230983;
			
			public const int textView11 = 2131230984;
			
			public const int textView12 = 2131230985;
			
			public const int textView14 = 2131230986;
			
			public const int textView16 = 2131230987;
			
			public const int textView17 = 2131230988;
			
			public const int textView1a = 2131230989;
			
			public const int textView1s = 2131230990;
			
			public const int textView1x = 2131230991;
			
			public const int textView2 = 2131230992;
			
			public const int textView2a = 2131230993;
			
			public const int textView2s = 2131230994;
			
			public const int textView2x = 2131230995;
			
			public const int textView3 = 2131230996;
			
			public const int textView4 = 2131230997;
			
			public const int textView5 = 2131230998;
			
			public const int textView6 = 2131230999;
			
			public const int textViewStatus = 2131231000;
			
			public const int text_input_password_toggle = 2131231001;
			
			public const int time = 2131231004;
			
			public const int title = 2131231005;
			
			public const int titleDividerNoCustom = 2131231006;
			
			public const int title_template = 2131231007;
			
			public const int top = 2131231008;
			
			public const int topPanel = 2131231009;
			
			public const int touch_outside = 2131231010;
			
			public const int transition_current_scene = 2131231011;
			
			public const int transition_layout_save = 2131231012;
			
			public const int transition_position = 2131231013;
			
			public const int transition_scene_layoutid_cache = 2131231014;
			
			public const int transition_transform = 2131231015;
			
			public const int uniform = 2131231016;
			
			public const int up = 2131231017;
			
			public const int useLogo = 2131231018;
			
			public const int view_offset_helper = 2131231019;
			
			public const int visible = 2131231020;
			
			public const int webView = 2131231021;
			
			public const int webview = 2131231022;
			
			public const int wide = 2131231023;
			
			public const int withText = 2131231024;
			
			public const int wrap_content = 2131231025;
			
			public const int addAudit = 2131231026;
			
			public const int addClientSighting = 2131231027;
			
			public const int addToFavorites = 2131231028;
			
			public const int answerChoice = 2131231029;
			
			public const int answerNumeric = 2131231030;
			
			public const int answerText = 2131231031;
			
			public const int areafilter = 2131231032;
			
			public const int assessmentReport = 2131231033;
			
			public const int auditItems = 2131231034;
			
			public const int auditNotes = 2131231035;
			
			public const int auditorSignature = 2131231036;
			
			public const int chartLayout = 2131231037;
			
			public const int city = 2131231038;
			
			public const int clearCache = 2131231039;
			
			public const int clientSignature = 2131231040;
			
			public const int colorfill = 2131231041;
			
			public const int comment = 2131231042;
			
			public const int createpdf = 2131231043;
			
			public const int day = 2131231044;
			
			public const int dayDown = 2131231045;
			
			public const int dayUp = 2131231046;
			
			public const int department = 2131231047;
			
			public const int device = 2131231048;
			
			public const int devicetypefilter = 2131231049;
			
			public const int downloadAll = 2131231050;
			
			public const int droplistlayout = 2131231051;
			
			public const int errorMessage = 2131231052;
			
			public const int forgotPassword = 2131231053;
			
			public const int goBack = 2131231054;
			
			public const int label = 2131231055;
			
			public const int licenseAccepted = 2131231056;
			
			public const int licenseWebView = 2131231057;
			
			public const int linearMyChart = 2131231058;
			
			public const int list_view = 2131231059;
			
			public const int listViewList = 2131231060;
			
			public const int locateButton = 2131231061;
			
			public const int LocationConditionsList = 2131231062;
			
			public const int main_changelist = 2131231063;
			
			public const int mapActivityTypes = 2131231064;
			
			public const int mapDevices = 2131231065;
			
			public const int mappedDevices = 2131231066;
			
			public const int mapTypes = 2131231067;
			
			public const int month = 2131231068;
			
			public const int monthDown = 2131231069;
			
			public const int months = 2131231070;
			
			public const int monthUp = 2131231071;
			
			public const int note = 2131231072;
			
			public const int notedBy = 2131231073;
			
			public const int notes = 2131231074;
			
			public const int number = 2131231075;
			
			public const int onlyExpired = 2131231076;
			
			public const int password = 2131231077;
			
			public const int pestFindList = 2131231078;
			
			public const int pestTable = 2131231079;
			
			public const int pestTypes = 2131231080;
			
			public const int remove = 2131231081;
			
			public const int removeAudit = 2131231082;
			
			public const int removeDeviceFromMap = 2131231083;
			
			public const int removeFavorite = 2131231084;
			
			public const int reportPeriods = 2131231085;
			
			public const int reviewerName = 2131231086;
			
			public const int save = 2131231087;
			
			public const int saveSignatures = 2131231088;
			
			public const int search = 2131231089;
			
			public const int searchString = 2131231090;
			
			public const int searchText = 2131231091;
			
			public const int setAll = 2131231092;
			
			public const int setDeviceAsPermanent = 2131231093;
			
			public const int setDeviceExpiration = 2131231094;
			
			public const int setDeviceThreshold = 2131231095;
			
			public const int setDeviceThresholdAll = 2131231096;
			
			public const int setSignatures = 2131231097;
			
			public const int showActionPlanCompletion = 2131231098;
			
			public const int showActionPlanDetail = 2131231099;
			
			public const int showActivity = 2131231100;
			
			public const int showAddAudit = 2131231101;
			
			public const int showAddSighting = 2131231102;
			
			public const int showAssesmentDocuments = 2131231103;
			
			public const int showAuditDetail = 2131231104;
			
			public const int showAuditorGuide = 2131231105;
			
			public const int showChemicalDocuments = 2131231106;
			
			public const int showCompleted = 2131231107;
			
			public const int showCompleteOnly = 2131231108;
			
			public const int showCompletion = 2131231109;
			
			public const int showConditionComments = 2131231110;
			
			public const int showConditionImages = 2131231111;
			
			public const int showDeviceConfiguration = 2131231112;
			
			public const int showEmployeeDocuments = 2131231113;
			
			public const int showItemNotes = 2131231114;
			
			public const int showLocationActionPlans = 2131231115;
			
			public const int showLocationActivity = 2131231116;
			
			public const int showLocationAudits = 2131231117;
			
			public const int showLocationConditions = 2131231118;
			
			public const int showLocationDocuments = 2131231119;
			
			public const int showLocationMapping = 2131231120;
			
			public const int showLocationMaterials = 2131231121;
			
			public const int showLocationNameSearch = 2131231122;
			
			public const int showLocationOrders = 2131231123;
			
			public const int showLocationSightings = 2131231124;
			
			public const int showLogbook = 2131231125;
			
			public const int showMapReview = 2131231126;
			
			public const int showOrderDetail = 2131231127;
			
			public const int showPdf = 2131231128;
			
			public const int showPestCaughtChart = 2131231129;
			
			public const int showPestDetailChart = 2131231130;
			
			public const int showPestEvidenceChart = 2131231131;
			
			public const int showPesticideUsageChart = 2131231132;
			
			public const int showPestSightingChart = 2131231133;
			
			public const int showPlanNotes = 2131231134;
			
			public const int showProgramDocuments = 2131231135;
			
			public const int showResolved = 2131231136;
			
			public const int showReviewDocuments = 2131231137;
			
			public const int showSds = 2131231138;
			
			public const int showSettings = 2131231139;
			
			public const int showViewEditSighting = 2131231140;
			
			public const int sightingActions = 2131231141;
			
			public const int signature_pad = 2131231142;
			
			public const int signaturePad = 2131231143;
			
			public const int states = 2131231144;
			
			public const int statusMessage = 2131231145;
			
			public const int targetbutton = 2131231146;
			
			public const int testDate = 2131231147;
			
			public const int thresholdDown = 2131231148;
			
			public const int thresholdList = 2131231149;
			
			public const int thresholdType = 2131231150;
			
			public const int thresholdUp = 2131231151;
			
			public const int thresholdValue = 2131231152;
			
			public const int txtdevicename = 2131231153;
			
			public const int unMappedDevices = 2131231154;
			
			public const int uploadAudit = 2131231155;
			
			public const int uploadMapHistory = 2131231156;
			
			public const int useProxy = 2131231157;
			
			public const int username = 2131231158;
			
			public const int versions = 2131231159;
			
			public const int viewDocument = 2131231160;
			
			public const int withOpenAudits = 2131231161;
			
			public const int year = 2131231162;
			
			public const int yearDown = 2131231163;
			
			public const int years = 2131231164;
			
			public const int yearUp = 2131231165;
			
			public const int status_list = 2131231166;
			
			static Id() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Id() {
			}
		}
		
		public class Integer {
			
			public const int abc_config_activityDefaultDur = 2131296256;
			
			public const int abc_config_activityShortDur = 2131296257;
			
			public const int app_bar_elevation_anim_duration = 2131296258;
			
			public const int bottom_sheet_slide_duration = 2131296259;
			
			public const int cancel_button_image_alpha = 2131296260;
			
			public const int config_tooltipAnimTime = 2131296261;
			
			public const int design_snackbar_text_max_lines = 2131296262;
			
			public const int google_play_services_version = 2131296263;
			
			public const int hide_password_duration = 2131296264;
			
			public const int show_password_duration = 2131296265;
			
			public const int status_bar_notification_info_maxnum = 2131296266;
			
			static Integer() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Integer() {
			}
		}
		
		public class Layout {
			
			public const int abc_action_bar_title_item = 2131361792;
			
			public const int abc_action_bar_up_container = 2131361793;
			
			public const int abc_action_menu_item_layout = 2131361794;
			
			public const int abc_action_menu_layout = 2131361795;
			
			public const int abc_action_mode_bar = 2131361796;
			
			public const int abc_action_mode_close_item_material = 2131361797;
			
			public const int abc_activity_chooser_view = 2131361798;
			
			public const int abc_activity_chooser_view_list_item = 2131361799;
			
			public const int abc_alert_dialog_button_bar_material = 2131361800;
			
			public const int abc_alert_dialog_material = 2131361801;
			
			public const int abc_alert_dialog_title_material = 2131361802;
			
			public const int abc_dialog_title_material = 2131361803;
			
			public const int abc_expanded_menu_layout = 2131361804;
			
			public const int abc_list_menu_item_checkbox = 2131361805;
			
			public const int abc_list_menu_item_icon = 2131361806;
			
			public const int abc_list_menu_item_layout = 2131361807;
			
			public const int abc_list_menu_item_radio = 2131361808;
			
			public const int abc_popup_menu_header_item_layout = 2131361809;
			
			public const int abc_popup_menu_item_layout = 2131361810;
			
			public const int abc_screen_content_include = 2131361811;
			
			public const int abc_screen_simple = 2131361812;
			
			public const int abc_screen_simple_overlay_action_mode = 2131361813;
			
			public const int abc_screen_toolbar = 2131361814;
			
			public const int abc_search_dropdown_item_icons_2line = 2131361815;
			
			public const int abc_search_view = 2131361816;
			
			public const int abc_select_dialog_material = 2131361817;
			
			public const int activity_webview = 2131361818;
			
			public const int AddAudit = 2131361819;
			
			public const int AndroidPestChart = 2131361820;
			
			public const int AreaChoice = 2131361821;
			
			public const int Audit = 2131361822;
			
			public const int AuditDetail = 2131361827;
			
			public const int AuditGroups = 2131361828;
			
			public const int AuditInstructions = 2131361829;
			
			public const int AuditNotes = 2131361830;
			
			public const int AuditorGuide = 2131361831;
			
			public const int AuditTab = 2131361832;
			
			public const int Audit_Numeric = 2131361823;
			
			public const int Audit_Text = 2131361824;
			
			public const int Audit_YesNoNA = 2131361825;
			
			public const int Audit_YesNoNAItem = 2131361826;
			
			public const int Authorize = 2131361833;
			
			public const int ChemicalDocuments = 2131361834;
			
			public const int design_bottom_navigation_item = 2131361835;
			
			public const int design_bottom_sheet_dialog = 2131361836;
			
			public const int design_layout_snackbar = 2131361837;
			
			public const int design_layout_snackbar_include = 2131361838;
			
			public const int design_layout_tab_icon = 2131361839;
			
			public const int design_layout_tab_text = 2131361840;
			
			public const int design_menu_item_action_area = 2131361841;
			
			public const int design_navigation_item = 2131361842;
			
			public const int design_navigation_item_header = 2131361843;
			
			public const int design_navigation_item_separator = 2131361844;
			
			public const int design_navigation_item_subheader = 2131361845;
			
			public const int design_navigation_menu = 2131361846;
			
			public const int design_navigation_menu_item = 2131361847;
			
			public const int design_text_input_password_icon = 2131361848;
			
			public const int DeviceActivity = 2131361849;
			
			public const int DevicePopup = 2131361850;
			
			public const int DeviceSettings = 2131361851;
			
			public const int DeviceType = 2131361852;
			
			public const int EmployeeDocuments = 2131361853;
			
			public const int GraphTab = 2131361854;
			
			public const int Item_ActionPlan = 2131361855;
			
			public const int Item_ActionPlanAction = 2131361856;
			
			public const int Item_ActionPlanNote = 2131361857;
			
			public const int Item_AssociatedOrder = 2131361858;
			
			public const int Item_AuditList = 2131361859;
			
			public const int Item_Auditor_View = 2131361860;
			
			public const int Item_AuditType = 2131361861;
			
			public const int Item_Condition = 2131361862;
			
			public const int Item_Condition_Comment = 2131361863;
			
			public const int Item_Condition_Image = 2131361864;
			
			public const int Item_Device = 2131361865;
			
			public const int Item_DeviceMap = 2131361866;
			
			public const int Item_Document = 2131361867;
			
			public const int Item_Document_Audit = 2131361868;
			
			public const int Item_Document_Chemical = 2131361869;
			
			public const int Item_Document_Employee = 2131361870;
			
			public const int Item_Document_Location = 2131361871;
			
			public const int Item_Document_Program = 2131361872;
			
			public const int Item_LocationSearch = 2131361873;
			
			public const int Item_MappedDevice = 2131361874;
			
			public const int Item_MappingPestFind = 2131361875;
			
			public const int Item_Material = 2131361876;
			
			public const int Item_Order = 2131361877;
			
			public const int Item_PestActivity = 2131361878;
			
			public const int Item_PestFind = 2131361879;
			
			public const int Item_PestSighting = 2131361880;
			
			public const int loading = 2131361881;
			
			public const int loadingimage = 2131361882;
			
			public const int loadingprogress = 2131361883;
			
			public const int LocationActionItemCompletionNote = 2131361884;
			
			public const int LocationActionItemNotesView = 2131361885;
			
			public const int LocationActionPlan = 2131361886;
			
			public const int LocationActionPlanCompletionNote = 2131361887;
			
			public const int LocationActionPlanNotesView = 2131361888;
			
			public const int LocationActionPlans = 2131361889;
			
			public const int LocationActivity = 2131361890;
			
			public const int LocationAudits = 2131361891;
			
			public const int LocationConditions = 2131361892;
			
			public const int LocationConditionsComments = 2131361893;
			
			public const int LocationConditionsImages = 2131361894;
			
			public const int LocationDocuments = 2131361895;
			
			public const int LocationMapping = 2131361896;
			
			public const int LocationMaterials = 2131361897;
			
			public const int LocationNameSearch = 2131361898;
			
			public const int LocationOrder = 2131361899;
			
			public const int LocationOrders = 2131361900;
			
			public const int LocationPestSightings = 2131361901;
			
			public const int Logbook = 2131361902;
			
			public const int LogbookDetailSpinnerDropDownItem = 2131361903;
			
			public const int LogbookDetailSpinnerItem = 2131361904;
			
			public const int Main = 2131361905;
			
			public const int Map = 2131361906;
			
			public const int MapReviewer = 2131361907;
			
			public const int notification_action = 2131361908;
			
			public const int notification_action_tombstone = 2131361909;
			
			public const int notification_media_action = 2131361910;
			
			public const int notification_media_cancel_action = 2131361911;
			
			public const int notification_template_big_media = 2131361912;
			
			public const int notification_template_big_media_custom = 2131361913;
			
			public const int notification_template_big_media_narrow = 2131361914;
			
			public const int notification_template_big_media_narrow_custom = 2131361915;
			
			public const int notification_template_custom_big = 2131361916;
			
			public const int notification_template_icon_group = 2131361917;
			
			public const int notification_template_lines_media = 2131361918;
			
			public const int notification_template_media = 2131361919;
			
			public const int notification_template_media_custom = 2131361920;
			
			public const int notification_template_part_chronometer = 2131361921;
			
			public const int notification_template_part_time = 2131361922;
			
			public const int PDFDocument = 2131361923;
			
			public const int PestSightingDetail = 2131361924;
			
			public const int preference = 2131361925;
			
			public const int preference_category = 2131361926;
			
			public const int preference_dialog_edittext = 2131361927;
			
			public const int preference_dropdown = 2131361928;
			
			public const int preference_information = 2131361929;
			
			public const int preference_list_fragment = 2131361930;
			
			public const int preference_recyclerview = 2131361931;
			
			public const int preference_widget_checkbox = 2131361932;
			
			public const int preference_widget_seekbar = 2131361933;
			
			public const int preference_widget_switch_compat = 2131361934;
			
			public const int ProgramDocuments = 2131361935;
			
			public const int QAAssesmentDocuments = 2131361936;
			
			public const int RadioGroup_Item = 2131361937;
			
			public const int ReviewDocuments = 2131361938;
			
			public const int RTImageButton_Horiz = 2131361939;
			
			public const int RTImageButton_Vert = 2131361940;
			
			public const int select_dialog_item_material = 2131361941;
			
			public const int select_dialog_multichoice_material = 2131361942;
			
			public const int select_dialog_singlechoice_material = 2131361943;
			
			public const int SetSignatures = 2131361944;
			
			public const int Settings = 2131361945;
			
			public const int signature_pad_layout = 2131361946;
			
			public const int Spinner_AuditGroup = 2131361947;
			
			public const int Spinner_AuditGroupDropDown = 2131361948;
			
			public const int Spinner_AuditNumeric = 2131361949;
			
			public const int Spinner_AuditNumericDropDown = 2131361950;
			
			public const int Spinner_AuditPartner = 2131361951;
			
			public const int Spinner_AuditPartnerDropDown = 2131361952;
			
			public const int Spinner_DateChoice = 2131361953;
			
			public const int Spinner_History = 2131361954;
			
			public const int Spinner_Historydropdown = 2131361955;
			
			public const int Spinner_State = 2131361956;
			
			public const int Spinner_StateItem = 2131361957;
			
			public const int SplashScreen = 2131361958;
			
			public const int support_simple_spinner_dropdown_item = 2131361959;
			
			public const int ThresholdActivity = 2131361960;
			
			public const int ThresholdBreach = 2131361961;
			
			public const int ThresholdDeviceDetail = 2131361962;
			
			public const int tooltip = 2131361963;
			
			public const int activity_actionitemcompletionnoteview = 2131361964;
			
			public const int activity_actionItemnotesview = 2131361965;
			
			public const int activity_actionplancompletionnoteview = 2131361966;
			
			public const int activity_actionplandetailview = 2131361967;
			
			public const int activity_actionplannotesview = 2131361968;
			
			public const int activity_addaudit = 2131361969;
			
			public const int activity_audit = 2131361970;
			
			public const int activity_auditdetailview = 2131361971;
			
			public const int activity_auditgroupsview = 2131361972;
			
			public const int activity_auditnotesview = 2131361973;
			
			public const int activity_auditsinstructionview = 2131361974;
			
			public const int activity_audittabsview = 2131361975;
			
			public const int activity_auth = 2131361976;
			
			public const int AuditorGuideThresholds = 2131361977;
			
			public const int AuditorGuideView = 2131361978;
			
			public const int ChartView = 2131361979;
			
			public const int ChemicalDocumentsView = 2131361980;
			
			public const int ConditionComments = 2131361981;
			
			public const int ConditionImagesView = 2131361982;
			
			public const int CtrlAuditItemFreeForm = 2131361983;
			
			public const int CtrlAuditItemNumeric = 2131361984;
			
			public const int CtrlAuditItemYesNo = 2131361985;
			
			public const int DeviceActivityView = 2131361986;
			
			public const int DevicesSettingsView = 2131361987;
			
			public const int EmployeeDocumentsView = 2131361988;
			
			public const int FirstView = 2131361989;
			
			public const int Item_QuestionGroup = 2131361990;
			
			public const int Item_ThresholdActivity = 2131361991;
			
			public const int LocationAudit = 2131361992;
			
			public const int LocationMappingAndroidView = 2131361993;
			
			public const int LocationMappingAndroidView_Checkbox = 2131361994;
			
			public const int LocationMappingAndroidView_DeviceHoverContent = 2131361995;
			
			public const int LocationMappingAndroidView_DeviceTypeImage = 2131361996;
			
			public const int LogbookView = 2131361997;
			
			public const int MainView = 2131361998;
			
			public const int OrderView = 2131361999;
			
			public const int PestChartView = 2131362000;
			
			public const int PestSightingDetailView = 2131362001;
			
			public const int PestSightingsList = 2131362002;
			
			public const int ProgramDocumentsView = 2131362003;
			
			public const int ReviewDocumentView = 2131362004;
			
			public const int SetReviewerSignaturesView = 2131362005;
			
			public const int SetSignaturesView = 2131362006;
			
			public const int SettingsView = 2131362007;
			
			public const int SpinnerGridItem = 2131362008;
			
			public const int SpinnerLayout = 2131362009;
			
			public const int Item_DeviceLocation = 2131362010;
			
			public const int Item_MapVersion = 2131362011;
			
			public const int Item_Choice = 2131362012;
			
			public const int Item_TitleSubTitle = 2131362013;
			
			static Layout() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Layout() {
			}
		}
		
		public class Raw {
			
			public const int pdfnet = 2131427328;
			
			static Raw() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Raw() {
			}
		}
		
		public class String {
			
			public const int abc_action_bar_home_description = 2131492864;
			
			public const int abc_action_bar_up_description = 2131492865;
			
			public const int abc_action_menu_overflow_description = 2131492866;
			
			public const int abc_action_mode_done = 2131492867;
			
			public const int abc_activity_chooser_view_see_all = 2131492868;
			
			public const int abc_activitychooserview_choose_application = 2131492869;
			
			public const int abc_capital_off = 2131492870;
			
			public const int abc_capital_on = 2131492871;
			
			public const int abc_font_family_body_1_material = 2131492872;
			
			public const int abc_font_family_body_2_material = 2131492873;
			
			public const int abc_font_family_button_material = 2131492874;
			
			public const int abc_font_family_caption_material = 2131492875;
			
			public const int abc_font_family_display_1_material = 2131492876;
			
			public const int abc_font_family_display_2_material = 2131492877;
			
			public const int abc_font_family_display_3_material = 2131492878;
			
			public const int abc_font_family_display_4_material = 2131492879;
			
			public const int abc_font_family_headline_material = 2131492880;
			
			public const int abc_font_family_menu_material = 2131492881;
			
			public const int abc_font_family_subhead_material = 2131492882;
			
			public const int abc_font_family_title_material = 2131492883;
			
			public const int abc_search_hint = 2131492884;
			
			public const int abc_searchview_description_clear = 2131492885;
			
			public const int abc_searchview_description_query = 2131492886;
			
			public const int abc_searchview_description_search = 2131492887;
			
			public const int abc_searchview_description_submit = 2131492888;
			
			public const int abc_searchview_description_voice = 2131492889;
			
			public const int abc_shareactionprovider_share_with = 2131492890;
			
			public const int abc_shareactionprovider_share_with_application = 2131492891;
			
			public const int abc_toolbar_collapse_description = 2131492892;
			
			public const int appbar_scrolling_view_behavior = 2131492894;
			
			public const int app_name = 2131492893;
			
			public const int bottom_sheet_behavior = 2131492895;
			
			public const int character_counter_pattern = 2131492896;
			
			public const int common_google_play_services_enable_button = 2131492897;
			
			public const int common_google_play_services_enable_text = 2131492898;
			
			public const int common_google_play_services_enable_title = 2131492899;
			
			public const int common_google_play_services_install_button = 2131492900;
			
			public const int common_google_play_services_install_text = 2131492901;
			
			public const int common_google_play_services_install_title = 2131492902;
			
			public const int common_google_play_services_notification_ticker = 2131492903;
			
			public const int common_google_play_services_unknown_issue = 2131492904;
			
			public const int common_google_play_services_unsupported_text = 2131492905;
			
			public const int common_google_play_services_update_button = 2131492906;
			
			public const int common_google_play_services_update_text = 2131492907;
			
			public const int common_google_play_services_update_title = 2131492908;
			
			public const int common_google_play_services_updating_text = 2131492909;
			
			public const int common_google_play_services_wear_update_text = 2131492910;
			
			public const int common_open_on_phone = 2131492911;
			
			public const int common_signin_button_text = 2131492912;
			
			public const int common_signin_button_text_long = 2131492913;
			
			public const int hello = 2131492914;
			
			public const int library_name = 2131492915;
			
			public const int password_toggle_content_description = 2131492916;
			
			public const int path_password_eye = 2131492917;
			
			public const int path_password_eye_mask_strike_through = 2131492918;
			
			public const int path_password_eye_mask_visible = 2131492919;
			
			public const int path_password_strike_through = 2131492920;
			
			public const int search_menu_title = 2131492921;
			
			public const int signature_pad_caption_text = 2131492922;
			
			public const int signature_pad_clear_label_text = 2131492923;
			
			public const int signature_pad_prompt_text = 2131492924;
			
			public const int status_bar_notification_info_overflow = 2131492925;
			
			public const int title_activity_webview = 2131492926;
			
			public const int v7_preference_off = 2131492927;
			
			public const int v7_preference_on = 2131492928;
			
			static String() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private String() {
			}
		}
	}
}
#pragma warning restore 1591
