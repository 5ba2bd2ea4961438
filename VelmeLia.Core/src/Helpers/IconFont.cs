namespace VelmeLia.Core.Helpers
{
    /// <summary>
    /// The class is static, so it has no instances and no state. Every member is const, so the
    /// compiler copies each value into every assembly that uses it. A changed code point therefore
    /// reaches those assemblies only after they are rebuilt. Because they are constants, the values
    /// also work as switch case labels and attribute arguments.
    /// </summary>
    public static class IconFont
    {
        public const string Inbox = "\uef4c";
        /// <summary>
        /// Cart, CartAlt, ShoppingCart and UiCart are separate code points: U+EED2, U+EED1, U+EFE7
        /// and U+EC48. The name alone does not tell which glyph the font draws, so check the value
        /// before swapping one for another.
        /// </summary>
        public const string Cart = "\ueed2";
        public const string Plus = "\uefc2";
        /// <summary>
        /// UserAlt4 is U+ECFE, directly after UserAlt3 at U+ECFD further down; constants are not
        /// declared in code-point order.
        /// </summary>
        public const string UserAlt4 = "\uecfe";
        public const string CheckAlt = "\ueed6";
        public const string CloseLine = "\ueee1";
        /// <summary>
        /// CloseLine, CloseLineCircled and CloseLineSquaredAlt are U+EEE1, U+EEDE and U+EEDF, while
        /// Close further down is U+EEE4, a separate character.
        /// </summary>
        public const string CloseLineCircled = "\ueede";
        public const string CloseLineSquaredAlt = "\ueedf";
        /// <summary>
        /// The four cloud values run from U+EEE5 to U+EEE8; the first three are listed in
        /// descending order and Cloud comes last at U+EEE8.
        /// </summary>
        public const string CloudUpload = "\ueee7";
        public const string CloudRefresh = "\ueee6";
        public const string CloudDownload = "\ueee5";
        public const string Cloud = "\ueee8";
        public const string Cloudapp = "\ued26";
        public const string CartAlt = "\ueed1";
        public const string ShoppingCart = "\uefe7";
        public const string UiCart = "\uec48";
        /// <summary>
        /// Gear values are consecutive, with GearAlt U+EF39, Gear U+EF3A and Gears U+EF3B. The
        /// settings variants sit apart at U+EFE1, U+EFE2 and U+EC83.
        /// </summary>
        public const string GearAlt = "\uef39";
        public const string Gears = "\uef3b";
        public const string Gear = "\uef3a";
        public const string SettingsAlt = "\uefe1";
        public const string Settings = "\uefe2";
        public const string UiSettings = "\uec83";
        public const string SpinnerAlt3 = "\ueff6";
        public const string UserAlt3 = "\ueCFD";
        public const string UsersAlt3 = "\ued08";
        public const string UsersAlt4 = "\ued09";
        public const string UsersAlt5 = "\ued0a";
        public const string SearchUser = "\ued1a";
        public const string UserMale = "\ued03";
        public const string BillAlt = "\ue964";
        public const string Bill = "\ueeba";
        public const string Barcode = "\ue963";
        public const string ChartGrowth = "\ue97d";
        /// <summary>
        /// Search1 (U+ED11) and Search (U+ED1B) are different characters; the Search-prefixed
        /// constants here and SearchUser all fall within U+ED11 to U+ED1B.
        /// </summary>
        public const string Search1 = "\ued11";
        public const string Search = "\ued1b";
        public const string SearchMap = "\ued16";
        public const string SearchFolder = "\ued14";
        public const string SearchJob = "\ued15";
        public const string SearchDocument = "\ued13";
        public const string SearchStock = "\ued19";
        public const string Logout = "\uef7c";
        public const string Exchange = "\uef18";
        public const string Box = "\ueec1";
        public const string UiEmail = "\uec56";
        public const string Email = "\uef12";
        public const string LocationArrow = "\uef78";
        public const string LocationPin = "\uef79";
        /// <summary>
        /// InfoCircle, InfoSquare and Info are consecutive, U+EF4E to U+EF50.
        /// </summary>
        public const string InfoCircle = "\uef4e";
        public const string InfoSquare = "\uef4f";
        public const string Info = "\uef50";
        public const string Contacts = "\ueef1";
        public const string ContactAdd = "\ue96d";
        /// <summary>
        /// CheckCircled, Check and Checked run U+EED7 to U+EED9, with CheckAlt at U+EED6 just
        /// before them.
        /// </summary>
        public const string CheckCircled = "\ueed7";
        public const string Check = "\ueed8";
        public const string Checked = "\ueed9";
        public const string MapPins = "\uef8a";
        public const string Map = "\uef8b";
        public const string GoogleMap = "\ued42";
        public const string UiMap = "\uec66";
        public const string Binoculars = "\ueebd";
        public const string Bluetooth = "\ueebe";
        public const string UiEdit = "\uec55";
        public const string EditAlt = "\ueded";
        public const string CreditCard = "\ueef4";
        public const string Bin = "\ueebb";
        public const string Trash = "\uee09";
        public const string Notification = "\uefac";
        public const string Chat = "\ueed5";
        public const string Envelope = "\uef14";
        public const string EnvelopeOpen = "\uef13";
        /// <summary>
        /// The four exclamation constants run U+EF19 to U+EF1C in listed order; Error, below, is
        /// U+EF16.
        /// </summary>
        public const string ExclamationCircle = "\uef19";
        public const string ExclamationSquare = "\uef1a";
        public const string ExclamationTringle = "\uef1b";
        public const string Exclamation = "\uef1c";
        public const string EyeAlt = "\uef21";
        public const string EyeBlocked = "\uef22";
        public const string Eye = "\uef24";
        /// <summary>
        /// EyeOpen is U+E80B, the lowest value in the class. It sits well apart from EyeAlt,
        /// EyeBlocked and Eye at U+EF21, U+EF22 and U+EF24.
        /// </summary>
        public const string EyeOpen = "\ue80b";
        public const string Favourite = "\uef25";
        public const string Error = "\uef16";
        public const string Delete = "\uef00";
        public const string UiDelete = "\uec53";
        public const string DeleteAlt = "\uedec";
        /// <summary>
        /// The short and long arrow sets are each four consecutive code points in the order Down,
        /// Left, Right, Up: U+EA5B to U+EA5E and U+EA92 to U+EA95.
        /// </summary>
        public const string ArrowDown = "\uea5b";
        public const string ArrowLeft = "\uea5c";
        public const string ArrowRight = "\uea5d";
        public const string ArrowUp = "\uea5e";
        public const string LongArrowDown = "\uea92";
        public const string LongArrowLeft = "\uea93";
        public const string LongArrowRight = "\uea94";
        public const string LongArrowUp = "\uea95";
        public const string Filter = "\uef29";
        /// <summary>
        /// The Curved, Simple and Thin sets are each a consecutive run in listed order: U+EA71 to
        /// U+EA76, U+EAB2 to U+EAB9 and U+EAC6 to U+EACB.
        /// </summary>
        public const string CurvedDoubleLeft = "\uea71";
        public const string CurvedDoubleRight = "\uea72";
        public const string CurvedDown = "\uea73";
        public const string CurvedLeft = "\uea74";
        public const string CurvedRight = "\uea75";
        public const string CurvedUp = "\uea76";
        public const string SimpleDown = "\ueab2";
        public const string SimpleLeftDown = "\ueab3";
        public const string SimpleLeftUp = "\ueab4";
        public const string SimpleLeft = "\ueab5";
        public const string SimpleRightDown = "\ueab6";
        public const string SimpleRightUp = "\ueab7";
        public const string SimpleRight = "\ueab8";
        public const string SimpleUp = "\ueab9";
        public const string ThinDoubleLeft = "\ueac6";
        public const string ThinDoubleRight = "\ueac7";
        public const string ThinDown = "\ueac8";
        public const string ThinLeft = "\ueac9";
        public const string ThinRight = "\ueaca";
        public const string ThinUp = "\ueacb";
        public const string Ticket = "\uf00f";
        public const string SaleDiscount = "\uefdd";
        public const string Notepad = "\uefab";
        public const string UiNote = "\uec6f";
        public const string Attachment = "\ueea7";
        public const string Ban = "\ueead";
        public const string Bag = "\ueeac";
        public const string BagAlt = "\ueeab";
        public const string Bars = "\ueeaf";
        public const string Basket = "\ueeb0";
        /// <summary>
        /// Battery states run consecutively from U+EEB1 to U+EEB4 in listed order.
        /// </summary>
        public const string BatteryEmpty = "\ueeb1";
        public const string BatteryFull = "\ueeb2";
        public const string BatteryHalf = "\ueeb3";
        public const string BatteryLow = "\ueeb4";
        public const string BookMark = "\ueec0";
        public const string CameraAlt = "\ueece";
        public const string Camera = "\ueecf";
        public const string Charging = "\ueed4";
        public const string Close = "\ueee4";
        /// <summary>
        /// Dashboard is U+EEFA and DashboardWeb is U+EEF9. Data and the four Database constants
        /// cover U+EEFB to U+EEFF, but not in listed order.
        /// </summary>
        public const string Dashboard = "\ueefa";
        public const string DashboardWeb = "\ueef9";
        public const string Database = "\ueeff";
        public const string DatabaseAdd = "\ueefc";
        public const string Data = "\ueefb";
        public const string DatabaseLocked = "\ueefd";
        public const string DatabaseRemove = "\ueefe";
        public const string DownloadAlt = "\uef07";
        public const string DocumentFolder = "\uef06";
        public const string Download = "\uef08";
        public const string ExternalLink = "\uef1f";
        public const string FolderOpen = "\uef35";
        public const string Folder = "\uef36";
        public const string Hand = "\uef41";
        public const string Home = "\uef47";
        public const string Id = "\uef4a";
        public const string Image = "\uef4b";
        public const string Interface = "\uef52";
        public const string Label = "\uef5a";
        public const string List = "\uef72";
        public const string ListineDots = "\uef74";
        public const string ListingBox = "\uef75";
        public const string ListingNumber = "\uef76";
        public const string Lock = "\uef7a";
        public const string Login = "\uef7b";
        public const string Key = "\uef59";
        public const string Loop = "\uef80";
        public const string MicMute = "\uef94";
        public const string Mic = "\uef95";
        public const string Minus = "\uef9a";
        public const string MinusCircle = "\uef98";
        public const string MinusSquare = "\uef99";
        public const string NavigationMenu = "\uefa2";
        public const string NotAllowed = "\uefa9";
        public const string Notebook = "\uefaa";
        public const string Options = "\uefb0";
        public const string Package = "\uefb1";
        public const string Page = "\uefb2";
        public const string Phone = "\uefbb";
        public const string PhoneCircle = "\uefba";
        public const string QrCode = "\uefc8";
        public const string Server = "\uefe0";
        public const string ShareAlt = "\uefe3";
        public const string Share = "\uefe5";
        public const string ShareBoxed = "\uefe4";
        public const string Shield = "\uefe6";
        public const string SignIn = "\uefe8";
        public const string SignOut = "\uefe9";
        public const string Signal = "\uefea";
        /// <summary>
        /// Tasks through Wifi span U+F007 to U+F02B, and Wifi holds the highest value in the class.
        /// </summary>
        public const string Tasks = "\uf007";
        public const string TickBoxed = "\uf00d";
        public const string TickMark = "\uf00e";
        public const string Tools = "\uf014";
        public const string ToolsAlt2 = "\uf013";
        public const string Touch = "\uf015";
        public const string Unlocked = "\uf01b";
        public const string UploadAlt = "\uf01c";
        public const string Upload = "\uf01d";
        public const string Wallet = "\uf024";
        public const string WarningAlt = "\uf025";
        public const string Warning = "\uf026";
        public const string Web = "\uf028";
        public const string Wifi = "\uf02b";
        /// <summary>
        /// Every Ui-prefixed constant, here and earlier, lies between U+EC41 and U+EC96.
        /// </summary>
        public const string UiBlock = "\uec41";
        public const string UiBluetooth = "\uec42";
        public const string UiCalendar = "\uec45";
        public const string UiCamera = "\uec47";
        public const string UiCopy = "\uec51";
        public const string UiLove = "\uec65";
        public const string UiLoveRemove = "\uec64";
        public const string UiLoveAdd = "\uec62";
        public const string UiMessage = "\uec67";
        public const string UiMessaging = "\uec68";
        public const string UiNetwork = "\uec6d";
        /// <summary>
        /// UiRateAdd, UiRateBlank, UiRateRemove and UiRating are consecutive, U+EC79 to U+EC7C.
        /// </summary>
        public const string UiRateAdd = "\uec79";
        public const string UiRateBlank = "\uec7a";
        public const string UiRateRemove = "\uec7b";
        public const string UiRating = "\uec7c";
        public const string UiReply = "\uec7f";
        public const string UiSearch = "\uec82";
        public const string UiSocialLink = "\uec84";
        public const string UiTag = "\uec85";
        public const string UiTextChat = "\uec86";
        public const string UiTextLoading = "\uec87";
        public const string UiWifi = "\uec96";
        /// <summary>
        /// The chart constants here span U+E979 to U+E983; ChartGrowth, declared earlier, is U+E97D
        /// within that span.
        /// </summary>
        public const string ChartHistogramAlt = "\ue97e";
        public const string ChartHistogram = "\ue97f";
        public const string ChartBarGraph = "\ue979";
        public const string ChartPie = "\ue983";
        public const string ChartPieAlt = "\ue982";
        public const string ChartLineAlt = "\ue980";
        public const string ChartLine = "\ue981";
    }
}
