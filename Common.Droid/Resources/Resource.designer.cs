#pragma warning disable 1591
// Made from the files under Resources/ by aapt (package -m, against Android's framework resources), as Xamarin.Android does for a library:
// the ids are fields, which ResourceIdManager.UpdateIdValues sets to the application's values.

namespace Common.Droid
{
	public partial class Resource
	{
		static Resource()
		{
			global::Android.Runtime.ResourceIdManager.UpdateIdValues();
		}

		public partial class Color
		{
			// aapt resource value: 0x7f040000
			public static int primary = 2130968576;

			static Color()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private Color()
			{
			}
		}

		public partial class Dimension
		{
			// aapt resource value: 0x7f050000
			public static int camera_focus_area_size = 2131034112;

			static Dimension()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private Dimension()
			{
			}
		}

		public partial class Drawable
		{
			// aapt resource value: 0x7f020000
			public static int Add = 2130837504;

			// aapt resource value: 0x7f020001
			public static int Camera = 2130837505;

			// aapt resource value: 0x7f020002
			public static int Checkmark = 2130837506;

			// aapt resource value: 0x7f020003
			public static int circle = 2130837507;

			// aapt resource value: 0x7f020004
			public static int DisclosureArrow = 2130837508;

			// aapt resource value: 0x7f020005
			public static int editable_image_trashbin_background = 2130837509;

			// aapt resource value: 0x7f020006
			public static int Info = 2130837510;

			// aapt resource value: 0x7f020007
			public static int segmented_control_background = 2130837511;

			// aapt resource value: 0x7f020008
			public static int segmented_control_first_background = 2130837512;

			// aapt resource value: 0x7f020009
			public static int segmented_control_last_background = 2130837513;

			// aapt resource value: 0x7f02000a
			public static int segmented_control_onlychild_background = 2130837514;

			// aapt resource value: 0x7f02000b
			public static int selectable_item_background = 2130837515;

			// aapt resource value: 0x7f02000c
			public static int TakePhotoButton = 2130837516;

			// aapt resource value: 0x7f02000d
			public static int Trash = 2130837517;

			// aapt resource value: 0x7f02000e
			public static int Tree_ArrowDown = 2130837518;

			// aapt resource value: 0x7f02000f
			public static int Tree_ArrowRight = 2130837519;

			static Drawable()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private Drawable()
			{
			}
		}

		public partial class Id
		{
			// aapt resource value: 0x7f060009
			public static int addButtonContainer = 2131099657;

			// aapt resource value: 0x7f06000a
			public static int addFromCameraButton = 2131099658;

			// aapt resource value: 0x7f06000d
			public static int addImageButton = 2131099661;

			// aapt resource value: 0x7f060000
			public static int bb_bottom_bar_title = 2131099648;

			// aapt resource value: 0x7f060006
			public static int buttonLabel = 2131099654;

			// aapt resource value: 0x7f060012
			public static int captionTextView = 2131099666;

			// aapt resource value: 0x7f060017
			public static int cardView = 2131099671;

			// aapt resource value: 0x7f060018
			public static int childContainer = 2131099672;

			// aapt resource value: 0x7f060019
			public static int circle = 2131099673;

			// aapt resource value: 0x7f060015
			public static int etTextAdd = 2131099669;

			// aapt resource value: 0x7f060014
			public static int etTextWrapper = 2131099668;

			// aapt resource value: 0x7f06001b
			public static int hourPicker = 2131099675;

			// aapt resource value: 0x7f06000b
			public static int imageIcon = 2131099659;

			// aapt resource value: 0x7f060008
			public static int ivAccessory = 2131099656;

			// aapt resource value: 0x7f060001
			public static int ivIcon = 2131099649;

			// aapt resource value: 0x7f060011
			public static int lockImageView = 2131099665;

			// aapt resource value: 0x7f06001c
			public static int minutePicker = 2131099676;

			// aapt resource value: 0x7f06000f
			public static int photoContainer = 2131099663;

			// aapt resource value: 0x7f060010
			public static int photoImageView = 2131099664;

			// aapt resource value: 0x7f06000e
			public static int photoMainContainer = 2131099662;

			// aapt resource value: 0x7f060013
			public static int segmenedControlContainer = 2131099667;

			// aapt resource value: 0x7f060003
			public static int surface_container = 2131099651;

			// aapt resource value: 0x7f060005
			public static int swSwitch = 2131099653;

			// aapt resource value: 0x7f06000c
			public static int textLabel = 2131099660;

			// aapt resource value: 0x7f06001f
			public static int toolbarTitleTextView = 2131099679;

			// aapt resource value: 0x7f06001e
			public static int toolbarTitleView = 2131099678;

			// aapt resource value: 0x7f06001d
			public static int toolbarTitleViewContainer = 2131099677;

			// aapt resource value: 0x7f060021
			public static int treeviewContainer = 2131099681;

			// aapt resource value: 0x7f060024
			public static int treeviewExpandBtn = 2131099684;

			// aapt resource value: 0x7f060023
			public static int treeviewExpandContainer = 2131099683;

			// aapt resource value: 0x7f060020
			public static int treeviewIndentView = 2131099680;

			// aapt resource value: 0x7f060022
			public static int treeviewTitle = 2131099682;

			// aapt resource value: 0x7f06001a
			public static int tvDate = 2131099674;

			// aapt resource value: 0x7f060007
			public static int tvDetail = 2131099655;

			// aapt resource value: 0x7f060002
			public static int tvLabel = 2131099650;

			// aapt resource value: 0x7f060004
			public static int tvSummary = 2131099652;

			// aapt resource value: 0x7f060016
			public static int tvTitle = 2131099670;

			static Id()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private Id()
			{
			}
		}

		public partial class Layout
		{
			// aapt resource value: 0x7f030000
			public static int borderless_image_button = 2130903040;

			// aapt resource value: 0x7f030001
			public static int borderless_text_button = 2130903041;

			// aapt resource value: 0x7f030002
			public static int camera_preview = 2130903042;

			// aapt resource value: 0x7f030003
			public static int camera_shutter_button = 2130903043;

			// aapt resource value: 0x7f030004
			public static int form_entry_bool = 2130903044;

			// aapt resource value: 0x7f030005
			public static int form_entry_button = 2130903045;

			// aapt resource value: 0x7f030006
			public static int form_entry_date = 2130903046;

			// aapt resource value: 0x7f030007
			public static int form_entry_enum = 2130903047;

			// aapt resource value: 0x7f030008
			public static int form_entry_navigate_horizontal = 2130903048;

			// aapt resource value: 0x7f030009
			public static int form_entry_navigate_multiline = 2130903049;

			// aapt resource value: 0x7f03000a
			public static int form_entry_navigate_vertical = 2130903050;

			// aapt resource value: 0x7f03000b
			public static int form_entry_photo = 2130903051;

			// aapt resource value: 0x7f03000c
			public static int form_entry_photoview = 2130903052;

			// aapt resource value: 0x7f03000d
			public static int form_entry_segmentedcontrol = 2130903053;

			// aapt resource value: 0x7f03000e
			public static int form_entry_text = 2130903054;

			// aapt resource value: 0x7f03000f
			public static int form_entry_text_multiline = 2130903055;

			// aapt resource value: 0x7f030010
			public static int form_entry_time = 2130903056;

			// aapt resource value: 0x7f030011
			public static int form_entry_time_duration = 2130903057;

			// aapt resource value: 0x7f030012
			public static int form_footer = 2130903058;

			// aapt resource value: 0x7f030013
			public static int form_section = 2130903059;

			// aapt resource value: 0x7f030014
			public static int image_alphapulse = 2130903060;

			// aapt resource value: 0x7f030015
			public static int image_rotate = 2130903061;

			// aapt resource value: 0x7f030016
			public static int TaskViewCell = 2130903062;

			// aapt resource value: 0x7f030017
			public static int time_duration_dialog_layout = 2130903063;

			// aapt resource value: 0x7f030018
			public static int Toolbar = 2130903064;

			// aapt resource value: 0x7f030019
			public static int TreeViewCell = 2130903065;

			static Layout()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private Layout()
			{
			}
		}

		public partial class Style
		{
			// aapt resource value: 0x7f070000
			public static int AppCompatDialogStyle = 2131165184;

			static Style()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private Style()
			{
			}
		}
	}
}
#pragma warning restore 1591
