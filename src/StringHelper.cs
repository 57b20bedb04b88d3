/*
 * Holds the plugin's user-facing messages as static read-only properties backed by private fields.
 * Some fields start with English literals and the rest with empty strings. The static constructor
 * then replaces each field it names with the localized text fetched through ResourceLoader.
 * Because the class has an explicit static constructor, the lookups happen once, on the first
 * access to any member. The format strings keep their {0} placeholders for callers' String.Format.
 */
using System.Linq;

namespace Cyrofen.GoldenGate.Share.PublishVimeo
{
    public static class StringHelper
    {


        #region Fields
        /// <summary>
        /// These literals are only starting values. Static field initializers run in textual order
        /// before the static constructor body, which then assigns a resource lookup to each field
        /// it lists. Where a name is missing from the resources, GetString returns null and that
        /// null is stored.
        /// </summary>
        private static string _vimeoFreeSpaceThisWeek = "You still have {0} MB free space this week";
        private static string _vimeoPrivacyAnyone = "Anyone";
        private static string _vimeoPrivacyNobody = "Nobody";
        private static string _vimeoPrivacyMyContacts = "My contacts";
        /// <summary>
        /// Placeholders such as {0} must be kept in the resource text, because callers pass the
        /// number through String.Format.
        /// </summary>
        private static string _vimeoUsedSpace = "{0} MB";
        private static string _vimeoTotalSpace = "{0} MB";
        private static string _vimeoSizeToBeUploaded = "File size to be uploaded: {0} MB";
        private static string _vimeoInvalidNetwork = "The uploading is failed due to connection error, please check your connection and try it again.";
        private static string _vimeoCancelUpload = "Do you want to cancel uploading to Vimeo?";
        private static string _vimeoLoginFailed = "Fail to access to your Vimeo account. \r\n Please Click OK button to log in Vimeo again.";
        private static string _vimeoFileSizeExceeded = "The file size has exceeded your space limitation. \r\nYou may need to remove files from Vimeo to get more space or click Exit to close the dialog to re-size the file.";
        private static string _vimeoCancelUploadOutput = "The uploading is still ongoing.\r\nAre you sure you want to cancel it?";
        private static string _vimeoUnsupportedVideoSelected = "This application only supports a single video file at a time. Please select a video file.";
        private static string _vimeoMultipleVideoFileAndOthers = "This application only supports a single video file at a time. Only the first file in the workspace queue, and only video files, can be uploaded. Do you want to continue?";
        private static string _vimeoInvalidProject = "Certain files within the project are missing.";
        private static string _vimeoNoCodec = "This application does not support this file format.";
        private static string _vimeoConvertProgress = "Converting {0}% Complete";
        private static string _vimeoMultipleVideoFileSelected = "You have more than one video selected. Only the first video will be uploaded. Do you want to continue?";
        private static string _vimeoUploadProgress = "Uploading {0}% Complete";
        private static string _vimeoCancelStep3Converting = "The rendering is still ongoing, are you sure you want to cancel it? The file will not be saved.";
        private static string _vimeoCancelStep3Uploading = "The uploading is still ongoing, are you sure you want to cancel it? The file will not be saved.";
        private static string _vimeoFailedUploadingOthers = "Fail to upload the file yo your Vimeo account, please check your Vimeo account to see if your've exceed the uploading limitation";
        #endregion

        #region Constructor
        /// <summary>
        /// Runs once, before the first access to any StringHelper member. If the resource set
        /// cannot be loaded, the exception surfaces as a TypeInitializationException, and every
        /// later access to the class throws again.
        /// </summary>
        static StringHelper()
        {
            // Fields declared further down, in the Properties region, are assigned here too; their
            // own initializers have already run, so these assignments take effect.
            _vimeoInvalidNetworkOkButton = ResourceLoader.LoadString("PUBLISH_VIMEO_INVALID_NETWORK_OK_BUTTON");
            _vimeoWorkingTrayTitleCancel = ResourceLoader.LoadString("PUBLISH_VIMEO_WORKING_TRAY_TITLE_CANCEL");
            _vimeoPluginTitle = ResourceLoader.LoadString("PUBLISH_VIMEO_PLUGIN_TITLE");
            _vimeoWorkingTrayTitleNext = ResourceLoader.LoadString("PUBLISH_VIMEO_WORKING_TRAY_TITLE_NEXT");
            _vimeoFailedUploadingOthers = ResourceLoader.LoadString("PUBLISH_VIMEO_FAILED_UPLOADING_OTHERS");
            _vimeoUploadProgress = ResourceLoader.LoadString("PUBLISH_VIMEO_UPLOAD_PROGRESS");
            _vimeoCancelStep3Uploading = ResourceLoader.LoadString("PUBLISH_VIMEO_CANCEL_STEP3_UPLOADING");
            _vimeoMultipleVideoFileSelected = ResourceLoader.LoadString("PUBLISH_VIMEO_MULTIPLE_VIDEO_FILE_SELECTED");
            _vimeoConvertProgress = ResourceLoader.LoadString("PUBLISH_VIMEO_CONVERT_PROGRESS");
            _vimeoNoCodec = ResourceLoader.LoadString("PUBLISH_VIMEO_NO_CODEC");
            _vimeoInvalidProject = ResourceLoader.LoadString("PUBLISH_VIMEO_INVALID_PROJECT");
            _vimeoMultipleVideoFileAndOthers = ResourceLoader.LoadString("PUBLISH_VIMEO_MULTIPLE_VIDEO_FILE_AND_OTHERS");
            _vimeoUnsupportedVideoSelected = ResourceLoader.LoadString("PUBLISH_VIMEO_UNSUPPORTED_VIDEO_SELECTED");
            _vimeoCancelStep3Converting = ResourceLoader.LoadString("PUBLISH_VIMEO_CANCEL_STEP3_CONVERTING");
            _vimeoFileSizeExceeded = ResourceLoader.LoadString("PUBLISH_VIMEO_FILE_SIZE_EXCEEDED");
            _vimeoLoginFailed = ResourceLoader.LoadString("PUBLISH_VIMEO_LOGIN_FAILED");
            _vimeoInvalidNetwork = ResourceLoader.LoadString("PUBLISH_VIMEO_INVALID_NETWORK");
            _vimeoCancelUpload = ResourceLoader.LoadString("PUBLISH_VIMEO_CANCEL_UPLOAD");
            _vimeoSizeToBeUploaded = ResourceLoader.LoadString("PUBLISH_VIMEO_SIZE_TO_BE_UPLOADED");
            _vimeoUsedSpace = ResourceLoader.LoadString("PUBLISH_VIMEO_USED_SPACE");
            _vimeoTotalSpace = ResourceLoader.LoadString("PUBLISH_VIMEO_TOTAL_SPACE");
            _vimeoFreeSpaceThisWeek = ResourceLoader.LoadString("PUBLISH_VIMEO_FREE_SPACE_THIS_WEEK");
            // Keys are used exactly as spelled here, and each must match a name in the string
            // resources.
            _vimeoPrivacyAnyone = ResourceLoader.LoadString("PUBLISH_VIMEO_PRIVACY_ANYONG");
            _vimeoPrivacyNobody = ResourceLoader.LoadString("PUBLISH_VIMEO_PRIVACY_NOBODDY");
            _vimeoPrivacyMyContacts = ResourceLoader.LoadString("PUBLISH_VIMEO_PRIVACY_MY_CONTACTS");
            _vimeoActionMenuTooltip = ResourceLoader.LoadString("PUBLISH_VIMEO_ACTION_MENU_TOOLTIP");
            _vimeoWorkingTrayTooltipNext = ResourceLoader.LoadString("PUBLISH_VIMEO_WORKING_TRAY_TOOLTIP_NEXT");
        }
        #endregion

        #region Properties
        /// <summary>
        /// Starts empty and is filled only by the constructor's lookup.
        /// </summary>
        private static string _vimeoWorkingTrayTooltipNext = string.Empty;
        public static string VimeoWorkingTrayTooltipNext
        {
            get { return _vimeoWorkingTrayTooltipNext; }
        }

        private static string _vimeoActionMenuTooltip = string.Empty;
        public static string VimeoActionMenuTooltip
        {
            get { return _vimeoActionMenuTooltip; }
        }

        private static string _vimeoWorkingTrayTitleCancel = string.Empty;
        public static string VimeoWorkingTrayTitleCancel
        {
            get { return _vimeoWorkingTrayTitleCancel; }
        }

        /// <summary>
        /// This literal is overwritten by the constructor, so VimeoPluginTitle returns the resource
        /// value rather than this text.
        /// </summary>
        private static string _vimeoPluginTitle = "Publich to Vimeo";
        public static string VimeoPluginTitle
        {
            get { return _vimeoPluginTitle; }
        }

        /// <summary>
        /// Also replaced by the constructor's lookup.
        /// </summary>
        private static string _vimeoWorkingTrayTitleNext = "Publish to Vimeo";
        public static string VimeoWorkingTrayTitleNext
        {
            get { return _vimeoWorkingTrayTitleNext; }
        }

        /// <summary>
        /// Each remaining property returns its backing field unchanged; none of them caches or
        /// re-reads the resources.
        /// </summary>
        public static string VimeoFailedUploadingOthers
        {
            get { return StringHelper._vimeoFailedUploadingOthers; }
        }

        public static string VimeoCancelStep3Uploading
        {
            get { return StringHelper._vimeoCancelStep3Uploading; }
        }

        public static string VimeoUploadProgress
        {
            get { return StringHelper._vimeoUploadProgress; }
        }

        public static string VimeoMultipleVideoFileSelected
        {
            get { return StringHelper._vimeoMultipleVideoFileSelected; }
        }

        public static string VimeoConvertProgress
        {
            get { return StringHelper._vimeoConvertProgress; }
        }

        public static string VimeoNoCodec
        {
            get { return StringHelper._vimeoNoCodec; }
        }

        public static string VimeoInvalidProject
        {
            get { return StringHelper._vimeoInvalidProject; }
        }

        public static string VimeoMultipleVideoFileAndOthers
        {
            get { return StringHelper._vimeoMultipleVideoFileAndOthers; }
        }

        public static string VimeoUnsupportedVideoSelected
        {
            get { return StringHelper._vimeoUnsupportedVideoSelected; }
        }

        public static string VimeoCancelStep3Converting
        {
            get { return StringHelper._vimeoCancelStep3Converting; }
        }

        /// <summary>
        /// The upload page's size check shows this in a Yes/No box, where Yes retries the checks
        /// and No aborts.
        /// </summary>
        public static string VimeoFileSizeExceeded
        {
            get { return StringHelper._vimeoFileSizeExceeded; }
        }

        public static string VimeoLoginFailed
        {
            get { return StringHelper._vimeoLoginFailed; }
        }

        public static string VimeoInvalidNetwork
        {
            get { return StringHelper._vimeoInvalidNetwork; }
        }

        public static string VimeoCancelUpload
        {
            get { return StringHelper._vimeoCancelUpload; }
        }

        public static string VimeoSizeToBeUploaded
        {
            get { return StringHelper._vimeoSizeToBeUploaded; }
        }

        public static string VimeoUsedSpace
        {
            get { return StringHelper._vimeoUsedSpace; }
        }

        public static string VimeoTotalSpace
        {
            get { return StringHelper._vimeoTotalSpace; }
        }

        /// <summary>
        /// Page2_Metadata fills this with the free MB cast to UInt32.
        /// </summary>
        public static string VimeoFreeSpaceThisWeek
        {
            get { return StringHelper._vimeoFreeSpaceThisWeek; }
        }

        /// <summary>
        /// The three privacy labels go into the privacy combo box in Anyone, Nobody, My contacts
        /// order, and their positions feed the cast to enumPrivacySettings.
        /// </summary>
        public static string VimeoPrivacyAnyone
        {
            get { return StringHelper._vimeoPrivacyAnyone; }
        }

        public static string VimeoPrivacyNobody
        {
            get { return StringHelper._vimeoPrivacyNobody; }
        }

        public static string VimeoPrivacyMyContacts
        {
            get { return StringHelper._vimeoPrivacyMyContacts; }
        }

        /// <summary>
        /// Declared after the constructor but initialized before it runs; the constructor then sets
        /// it from PUBLISH_VIMEO_INVALID_NETWORK_OK_BUTTON.
        /// </summary>
        private static string _vimeoInvalidNetworkOkButton = string.Empty;

        /// <summary>
        /// The upload page shows this with only an OK button when the server ping fails.
        /// </summary>
        public static string VimeoInvalidNetworkOkButton
        {
            get { return _vimeoInvalidNetworkOkButton; }
        }
        #endregion
    }
}
