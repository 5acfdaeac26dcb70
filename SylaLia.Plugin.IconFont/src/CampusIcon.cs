/*
 * Maps icon names to integer glyph codes of an icon font, so callers can pick a glyph by name
 * instead of by number. Each member is a fixed constant and nothing here reads the font, so a
 * value is only right if it matches the font. A cast from int to this enum does no range check in
 * C#, so an unnamed code such as 59638 still converts, while Enum.IsDefined reports it as
 * undefined. Every value is below 65536, so each fits in one UTF-16 char.
 */
namespace SylaLia.Plugin.IconFont
{
    /// <summary>
    /// Each value is the glyph code in the icon font, so a value must match the font file, not just
    /// stay unique. Codes run in steps of one from 59392 to 59678, except that 59638 is unused;
    /// codes from 59679 on are blank placeholders.
    /// Names ending in 1 are separate glyphs that share a base name, not aliases.
    /// </summary>
    public enum CampusIcon
    {
        /// <summary>
        /// Lowest code; the other values count up from here.
        /// </summary>
        TakeCallCircleLockCircuit = 59392,

        /// <summary>
        /// Outline and filled forms of one symbol are separate members with unrelated codes, such
        /// as PinCircuit here and PinFilled at 59426; neither code is derived from the other.
        /// </summary>
        PinCircuit = 59393,

        AttentionCircuit = 59394,

        FilterCircleCircuit = 59395,

        /// <summary>
        /// The base name IncomingCallFilled is at 59528, and it is a different glyph, so swapping
        /// one name for the other changes what is drawn.
        /// </summary>
        IncomingCallFilled1 = 59396,

        /// <summary>
        /// Its base name, IncomingCallCircuit, is at 59630, far from this one.
        /// </summary>
        IncomingCallCircuit1 = 59397,

        HelpCircleCircuit = 59398,

        HelpCircleFilled = 59399,

        EyeShowFilled = 59400,

        TakeCallLockCircuit = 59401,

        AttentionFilled = 59402,

        LeftQuoteFilled = 59403,

        LeftQuoteCircuit = 59404,

        CameraLockCircuit = 59405,

        CheckUncheckCircuit = 59406,

        ReplayCircuit = 59407,

        ForwardCircuit = 59408,

        SettingsCircuit = 59409,

        ComplaintFilled = 59410,

        SettingsFilled = 59411,

        DeleteCircuit = 59412,

        DeleteFilled = 59413,

        CloudCircuit = 59414,

        CloudFilled = 59415,

        MicFilled = 59416,

        MicCircuit = 59417,

        MicLockFilled = 59418,

        EditFilled = 59419,

        PersonFilled = 59420,

        CameraFilled = 59421,

        /// <summary>
        /// Pause, Play and Stop each have four members: plain and Circle, in both Circuit and
        /// Filled. Pause and Stop keep all four within a few codes, while PlayFilled sits apart at
        /// 59471.
        /// </summary>
        PauseCircleCircuit = 59422,

        PauseCircleFilled = 59423,

        PauseFilled = 59424,

        PauseCircuit = 59425,

        PinFilled = 59426,

        CheckCircleCircuit = 59427,

        PlayCircleCircuit = 59428,

        PlayCircleFilled = 59429,

        EditCircuit = 59430,

        PlayCircuit = 59431,

        UnlockCircuit = 59432,

        WalletCircuit = 59433,

        CameraCircuit = 59434,

        CameraLockFilled = 59435,

        MuteLockCircuit = 59436,

        UploadFromCloudCircuit = 59437,

        UploadToCloudFilled = 59438,

        MicLockCircuit = 59439,

        CartCircuit = 59440,

        StarCircuit = 59441,

        StarFilled = 59442,

        StarCircleCircuit = 59443,

        StarCircleFilled = 59444,

        CartFilled = 59445,

        LocationFixCircuit = 59446,

        StopCircleCircuit = 59447,

        StopCircleFilled = 59448,

        StopFilled = 59449,

        StopCircuit = 59450,

        VideoCallLockCircuit = 59451,

        VideoCallCircuit = 59452,

        VideoCallFilled = 59453,

        VideoCallLockFilled = 59454,

        ComplaintCircuit = 59455,

        DeviceCircuit = 59456,

        DocumentFilled = 59457,

        DocumentCircuit = 59458,

        ChartFilled = 59459,

        ChartCircuit = 59460,

        TimerCircuit = 59461,

        LeaveCircuit = 59462,

        CleanFilterCircuit = 59463,

        CleanFilterFilled = 59464,

        ChatsCircuit = 59465,

        ChatsFilled = 59466,

        ChannelListCircuit = 59467,

        ReportFilled = 59468,

        /// <summary>
        /// ReportCircuit1 at 59677 and ReportFilled1 at 59678 are separate glyphs from
        /// ReportCircuit and ReportFilled, so the right one must be chosen by the drawing, not by
        /// name.
        /// </summary>
        ReportCircuit = 59469,

        UnreadMessageFilled = 59470,

        PlayFilled = 59471,

        LocationStreamCircuit = 59472,

        InterfaceCircuit = 59473,

        InterfaceFilled = 59474,

        SaveFilled = 59475,

        SupportFilled = 59476,

        SupportCircuit = 59477,

        MessageTimmingCircuit = 59478,

        SaveCircuit = 59479,

        SecurityWifiCircuit = 59480,

        SecurityWifiFilled = 59481,

        LockCircuit = 59482,

        LinkCircuit = 59483,

        LinkCircleCircuit = 59484,

        LinkCircleFilled = 59485,

        DownloadFromCloudCircuit = 59486,

        DownloadFromCloudFilled = 59487,

        DownloadCircuit = 59488,

        LockFilled = 59489,

        ShareCircuit = 59490,

        ShareFilled = 59491,

        ChatCheckFilled = 59492,

        LanguageFilled = 59493,

        ChatCheckCircuit = 59494,

        RefreshCircuit = 59495,

        DollarCircuit = 59496,

        DollarFilled = 59497,

        StickersCircuit = 59498,

        StickersFilled = 59499,

        LocationFixCircleCircuit = 59500,

        LocationFixCircleFilled = 59501,

        RightQuoteCircuit = 59502,

        RightQuoteFilled = 59503,

        CameraRotateFilled = 59504,

        CameraRotateCircuit = 59505,

        TextCircuit = 59506,

        PaletteFilled = 59507,

        EyeShowCircuit = 59508,

        EyeShowHideFilled = 59509,

        GridCircuit = 59510,

        DragHandleCircuit = 59511,

        KeyboardFilled = 59512,

        DeleteTextCircuit = 59513,

        SecurityShieldCircuit = 59514,

        SecurityShieldFilled = 59515,

        SoundOnCircuit = 59516,

        SoundOffFilled = 59517,

        SoundOffCircuit = 59518,

        /// <summary>
        /// A different glyph from SoundOffFilled, with its own code.
        /// </summary>
        SoundOffFilled1 = 59519,

        AddCircleFilled = 59520,

        AddCircleCircuit = 59521,

        AddFilled = 59522,

        CleanPaintFilled = 59523,

        MoreFilled = 59524,

        /// <summary>
        /// Its code is MoreFilled plus one, 59524 + 1, yet it is its own glyph and not a second
        /// name for MoreFilled.
        /// </summary>
        MoreFilled1 = 59525,

        LanguageCircuit = 59526,

        AddFileCircuit = 59527,

        IncomingCallFilled = 59528,

        SettingComponentsHorCircuit = 59529,

        CloseCircleFilled = 59530,

        CloseCircleCircuit = 59531,

        CloseFilled = 59532,

        ResizeImageCircuit = 59533,

        /// <summary>
        /// Like CampusLogo and PhotoFilter, it has neither a Circuit nor a Filled suffix.
        /// AttachFile at 59680 is a placeholder with a separate code, not this glyph.
        /// </summary>
        Attach = 59534,

        WalletFilled = 59535,

        UploadFileCircuit = 59536,

        RotatePhoneCircuit = 59537,

        DownloadFileCircuit = 59538,

        /// <summary>
        /// ChartCircuit1 and ChartFilled1 stand apart from ChartFilled at 59459 and ChartCircuit at
        /// 59460. The order also flips here, with Circuit before Filled.
        /// </summary>
        ChartCircuit1 = 59539,

        ChartFilled1 = 59540,

        ReorderCircuit = 59541,

        /// <summary>
        /// ArrowLeftCircuit and LeftArrowCircuit at 59658 are two glyphs. The same holds for
        /// ArrowUpCircuit and UpArrowCircuit, ArrowDownCircuit and DownArrowCircuit, and
        /// ArrowRightCircuit and RightArrowCircuit.
        /// </summary>
        ArrowLeftCircuit = 59542,

        SearchCircleCircuit = 59543,

        ReadCheckCircuit = 59544,

        CheckCircuit = 59545,

        ArrowDownCircuit = 59546,

        WhiteboardCircuit = 59547,

        UnreadMessageCircuit = 59548,

        UnlockFilled = 59549,

        MessageCircuit = 59550,

        MessageFilled = 59551,

        FilterCircleFilled = 59552,

        SettingComponentsVertCircuit = 59553,

        NotificationCircuit = 59554,

        NotificationLockFilled = 59555,

        RightArrowCircuit = 59556,

        FlashFilled = 59557,

        FlashCircuit = 59558,

        FlashLockFilled = 59559,

        FlashCircleCircuit = 59560,

        FlashCircleLockCircuit = 59561,

        FlashLockCircleLockFilled = 59562,

        ViewfinderCircuit = 59563,

        ViewfinderCircleCircuit = 59564,

        ViewfinderCircleFilled = 59565,

        QrcodeViewfinderCircuit = 59566,

        /// <summary>
        /// CampusLogo and LogoFilled are separate glyphs with separate codes.
        /// </summary>
        CampusLogo = 59567,

        DatabaseCircuit = 59568,

        SendCircuit = 59569,

        SendFilled = 59570,

        TeacherCircuit = 59571,

        StudentCircuit = 59572,

        ArrowRightCircuit = 59573,

        ArrowUpCircuit = 59574,

        CalendarCircuit = 59575,

        CalendarFilled = 59576,

        ClockCircuit = 59577,

        DocCircuit = 59578,

        DocFilled = 59579,

        FolderOpenCircuit = 59580,

        FolderOpenFilled = 59581,

        HomeCircuit = 59582,

        HomeFilled = 59583,

        HookyCircuit = 59584,

        HookyFilled = 59585,

        PublishCircuit = 59586,

        PublishFilled = 59587,

        RatingCircuit = 59588,

        MenuFilled = 59589,

        MenuCircuit = 59590,

        PersonCircuit = 59591,

        PersonCircleCircuit = 59592,

        PersonCircleFilled = 59593,

        AddPersonFilled = 59594,

        AddPersonCircuit = 59595,

        DeletePersonFilled = 59596,

        DeletePersonCircuit = 59597,

        UsersCircuit = 59598,

        UsersFilled = 59599,

        UsersCircleFilled = 59600,

        UsersCircleCircuit = 59601,

        EndCallFilled = 59602,

        EndCallCircuit = 59603,

        OutgoingCallCircuit = 59604,

        OutgoingCallFilled = 59605,

        DiscussCircuit = 59606,

        DiscussFilled = 59607,

        DropCallFilled = 59608,

        DropCallCircuit = 59609,

        PostCircuit = 59610,

        PostFilled = 59611,

        NewCallFilled = 59612,

        NewCallCircuit = 59613,

        AddDatabaseCircuit = 59614,

        MultitaskingCircuit = 59615,

        CheckCircleFilled = 59616,

        TakeCallCircleCircuit = 59617,

        TakeCallCircleFilled = 59618,

        PenCircuit = 59619,

        PenFilled = 59620,

        FigureCircuit = 59621,

        BookCircuit = 59622,

        BookFilled = 59623,

        GifFilled = 59624,

        GifCircuit = 59625,

        RefreshDatabaseCircuit = 59626,

        InformationFilled = 59627,

        EmojiFilled = 59628,

        EmojiCircuit = 59629,

        IncomingCallCircuit = 59630,

        FileFilled = 59631,

        FileCircuit = 59632,

        VoiceCircuit = 59633,

        TakeCallFilled = 59634,

        /// <summary>
        /// Unlike the other names ending in 1, this one has no member with the same base name,
        /// since there is no TakeCallCircuit. The name must be used as it stands.
        /// </summary>
        TakeCallCircuit1 = 59635,

        TakeCallLockFilled = 59636,

        TextFilled = 59637,

        /// <summary>
        /// 59638 is skipped; inserting a member here must use the code the font gives that glyph.
        /// </summary>
        OptionalMuteFilled = 59639,

        OptionalMuteCircuit = 59640,

        HandFilled = 59641,

        PaletteCircuit = 59642,

        MuteLockFilled = 59643,

        BrushCircuit = 59644,

        BrushFilled = 59645,

        ImageCircuit = 59646,

        SearchCircleFilled = 59647,

        KeyboardCircuit = 59648,

        SearchCircuit = 59649,

        NotificationLockCircuit = 59650,

        DeleteTextFilled = 59651,

        CleanPaintCircuit = 59652,

        NotificationFilled = 59653,

        TextFormatCircuit = 59654,

        InteractiveGridCircuit = 59655,

        InteractiveGridFilled = 59656,

        PhotoFilter = 59657,

        LeftArrowCircuit = 59658,

        UpArrowCircuit = 59659,

        DownArrowCircuit = 59660,

        FlashLockCircuit = 59661,

        FilterFilled = 59662,

        FlashCircleFilled = 59663,

        FilterCircuit = 59664,

        CleanFilled = 59665,

        CleanCircuit = 59666,

        NewsFilled = 59667,

        NewsCircuit = 59668,

        /// <summary>
        /// Logo at 59693 is a placeholder, not this glyph. Code that wants a visible logo has this
        /// member or CampusLogo to choose from.
        /// </summary>
        LogoFilled = 59669,

        DocTextViewfinderCircuit = 59670,

        ReplayFilled = 59671,

        ForwardFilled = 59672,

        CopyCircuit = 59673,

        CopyFilled = 59674,

        FinishCircuit = 59675,

        InformationCircuit = 59676,

        /// <summary>
        /// The drawn range from 59392 to 59678 spans 59678 - 59392 + 1 = 287 codes, of which 286
        /// have names because 59638 is skipped.
        /// </summary>
        ReportCircuit1 = 59677,

        ReportFilled1 = 59678,

        // The app's names below have no glyph in the bundled font yet; their codes draw blank
        // until the font gains them, and then take the codes it assigns.

        ArrowRight = 59679,

        /// <summary>
        /// The placeholders count on in steps of one from 59679 to 59720, 42 members in all. When
        /// the font assigns a real code, the value here changes, and anything saved as a number
        /// would then name a different icon.
        /// </summary>
        AttachFile = 59680,

        /// <summary>
        /// Campus, CampusLogo and LogoFilled are three unrelated codes, and only the last two are
        /// in the drawn range.
        /// </summary>
        Campus = 59681,

        CancelCircle = 59682,

        Chalkboard = 59683,

        ChevronDown = 59684,

        ChevronRightCircle = 59685,

        /// <summary>
        /// Clock differs from ClockCircuit at 59577, which is in the drawn range. Menu, Calendar,
        /// CheckCircle, Delete, Filter, Share, Star, Download and File follow the same pattern,
        /// where the suffixed members are the drawn ones.
        /// </summary>
        Clock = 59686,

        Code = 59687,

        Download = 59688,

        File = 59689,

        FileDocument = 59690,

        FileLost = 59691,

        Food = 59692,

        Logo = 59693,

        Menu = 59694,

        Video = 59695,

        VideoOutline = 59696,

        ArrowBack = 59697,

        /// <summary>
        /// ArrowLeft and ArrowRight are placeholders and are not the same as ArrowLeftCircuit or
        /// ArrowRightCircuit.
        /// </summary>
        ArrowLeft = 59698,

        Calendar = 59699,

        CheckCircle = 59700,

        Checkmark = 59701,

        ChevronRight = 59702,

        Delete = 59703,

        Filter = 59704,

        History = 59705,

        /// <summary>
        /// IcCalendar and Calendar are two placeholders with separate codes, 59706 and 59699.
        /// IcHome and IcSettings likewise have their own codes apart from HomeCircuit and
        /// SettingsCircuit.
        /// </summary>
        IcCalendar = 59706,

        IcGrades = 59707,

        IcHome = 59708,

        IcHomework = 59709,

        IcHops = 59710,

        IcLessons = 59711,

        IcSettings = 59712,

        Microphone = 59713,

        Notifications = 59714,

        Pending = 59715,

        PrimaryCircularCheck = 59716,

        Share = 59717,

        Star = 59718,

        Trash = 59719,

        /// <summary>
        /// This is the highest value, 59679 + 41 = 59720. The trailing comma is legal in C# and
        /// lets a member be appended without editing this line.
        /// </summary>
        Warning = 59720,
    }
}
