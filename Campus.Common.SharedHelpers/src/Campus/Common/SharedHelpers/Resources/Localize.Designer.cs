namespace Campus.Common.SharedHelpers.Resources {
    using System;
    
    
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и пр.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX, а затем перезапустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Localize {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Localize() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.Equals(null, resourceMan)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Campus.Common.SharedHelpers.Resources.Localize", typeof(Localize).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Перезаписывает свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со строгой типизацией.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Enter your number:.
        /// </summary>
        public static string EnterYourNumber {
            get {
                return ResourceManager.GetString("EnterYourNumber", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Phone number.
        /// </summary>
        public static string PhoneNumber {
            get {
                return ResourceManager.GetString("PhoneNumber", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Code.
        /// </summary>
        public static string Code {
            get {
                return ResourceManager.GetString("Code", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Resend code.
        /// </summary>
        public static string ResendCode {
            get {
                return ResourceManager.GetString("ResendCode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Number not found.
        /// </summary>
        public static string NumberNotFound {
            get {
                return ResourceManager.GetString("NumberNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Cancel.
        /// </summary>
        public static string Cancel {
            get {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Confirm.
        /// </summary>
        public static string Confirm {
            get {
                return ResourceManager.GetString("Confirm", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на today.
        /// </summary>
        public static string Today {
            get {
                return ResourceManager.GetString("Today", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на yesterday.
        /// </summary>
        public static string Yesterday {
            get {
                return ResourceManager.GetString("Yesterday", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на tomorrow.
        /// </summary>
        public static string Tomorrow {
            get {
                return ResourceManager.GetString("Tomorrow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сlassroom will be left. Continue?.
        /// </summary>
        public static string WantToLeaveClassroom {
            get {
                return ResourceManager.GetString("WantToLeaveClassroom", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Test will be ended. Continue?.
        /// </summary>
        public static string WantToEndTest {
            get {
                return ResourceManager.GetString("WantToEndTest", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на You have time left. Are you sure you want to finish the test now?.
        /// </summary>
        public static string WantToFinishTest {
            get {
                return ResourceManager.GetString("WantToFinishTest", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Homework test will be submitted. Continue?.
        /// </summary>
        public static string SubmitTheHomeworkTest {
            get {
                return ResourceManager.GetString("SubmitTheHomeworkTest", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Results will be uploaded. Continue?.
        /// </summary>
        public static string ResultsWillBeUploaded {
            get {
                return ResourceManager.GetString("ResultsWillBeUploaded", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на You are able to submit results once. Submit?.
        /// </summary>
        public static string CanSubmitResultsOnlyOnce {
            get {
                return ResourceManager.GetString("CanSubmitResultsOnlyOnce", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Save all changes?.
        /// </summary>
        public static string WantToSaveChanges {
            get {
                return ResourceManager.GetString("WantToSaveChanges", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на App cache will be cleared. Continue?.
        /// </summary>
        public static string WantToClearCache {
            get {
                return ResourceManager.GetString("WantToClearCache", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выйти из аккаунта?.
        /// </summary>
        public static string WantToLogout {
            get {
                return ResourceManager.GetString("WantToLogout", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Leave.
        /// </summary>
        public static string Leave {
            get {
                return ResourceManager.GetString("Leave", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на End.
        /// </summary>
        public static string End {
            get {
                return ResourceManager.GetString("End", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Yes.
        /// </summary>
        public static string Yes {
            get {
                return ResourceManager.GetString("Yes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на No.
        /// </summary>
        public static string No {
            get {
                return ResourceManager.GetString("No", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Finish.
        /// </summary>
        public static string Finish {
            get {
                return ResourceManager.GetString("Finish", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Submitting....
        /// </summary>
        public static string Submitting {
            get {
                return ResourceManager.GetString("Submitting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Submit.
        /// </summary>
        public static string Submit {
            get {
                return ResourceManager.GetString("Submit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Apply.
        /// </summary>
        public static string Apply {
            get {
                return ResourceManager.GetString("Apply", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Resubmit.
        /// </summary>
        public static string Resubmit {
            get {
                return ResourceManager.GetString("Resubmit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Reset.
        /// </summary>
        public static string Reset {
            get {
                return ResourceManager.GetString("Reset", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Getting Results....
        /// </summary>
        public static string GettingResults {
            get {
                return ResourceManager.GetString("GettingResults", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Retry.
        /// </summary>
        public static string Retry {
            get {
                return ResourceManager.GetString("Retry", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Refresh.
        /// </summary>
        public static string Refresh {
            get {
                return ResourceManager.GetString("Refresh", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Delete.
        /// </summary>
        public static string Delete {
            get {
                return ResourceManager.GetString("Delete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Service error. Please, try later..
        /// </summary>
        public static string ServiceError {
            get {
                return ResourceManager.GetString("ServiceError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Error. Please, try later..
        /// </summary>
        public static string GeneralError {
            get {
                return ResourceManager.GetString("GeneralError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на You are Student/Parent. Our mobile app now available only for teacher accounts..
        /// </summary>
        public static string UnsupportedRoleError {
            get {
                return ResourceManager.GetString("UnsupportedRoleError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Sorry, it is seems you are not authorized for this account..
        /// </summary>
        public static string AuthorizationError {
            get {
                return ResourceManager.GetString("AuthorizationError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на You&apos;re not a teacher. You are a .
        /// </summary>
        public static string YourRole {
            get {
                return ResourceManager.GetString("YourRole", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Sorry, it is seems your school not pair for Campus..
        /// </summary>
        public static string SchoolNotFoundError {
            get {
                return ResourceManager.GetString("SchoolNotFoundError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Semester.
        /// </summary>
        public static string Semester {
            get {
                return ResourceManager.GetString("Semester", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &amp;.
        /// </summary>
        public static string And {
            get {
                return ResourceManager.GetString("And", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Sign in.
        /// </summary>
        public static string SignIn {
            get {
                return ResourceManager.GetString("SignIn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Student.
        /// </summary>
        public static string Student {
            get {
                return ResourceManager.GetString("Student", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Parent.
        /// </summary>
        public static string Parent {
            get {
                return ResourceManager.GetString("Parent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Teacher.
        /// </summary>
        public static string Teacher {
            get {
                return ResourceManager.GetString("Teacher", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Admin.
        /// </summary>
        public static string Admin {
            get {
                return ResourceManager.GetString("Admin", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Super Admin.
        /// </summary>
        public static string SuperAdmin {
            get {
                return ResourceManager.GetString("SuperAdmin", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Can show grades, schedule, calendar, assignments.
        /// </summary>
        public static string StudentDescription {
            get {
                return ResourceManager.GetString("StudentDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Can view lesson&apos;s schedule and results for their children..
        /// </summary>
        public static string ParentDescription {
            get {
                return ResourceManager.GetString("ParentDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Continue.
        /// </summary>
        public static string Continue {
            get {
                return ResourceManager.GetString("Continue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Filter.
        /// </summary>
        public static string Filter {
            get {
                return ResourceManager.GetString("Filter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на First name.
        /// </summary>
        public static string Name {
            get {
                return ResourceManager.GetString("Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Second name.
        /// </summary>
        public static string SecondName {
            get {
                return ResourceManager.GetString("SecondName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Email.
        /// </summary>
        public static string Email {
            get {
                return ResourceManager.GetString("Email", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Your phone number:.
        /// </summary>
        public static string YourNumber {
            get {
                return ResourceManager.GetString("YourNumber", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Your school:.
        /// </summary>
        public static string YourSchool {
            get {
                return ResourceManager.GetString("YourSchool", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Your class:.
        /// </summary>
        public static string YourClass {
            get {
                return ResourceManager.GetString("YourClass", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Save.
        /// </summary>
        public static string Save {
            get {
                return ResourceManager.GetString("Save", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Resend.
        /// </summary>
        public static string Resend {
            get {
                return ResourceManager.GetString("Resend", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Remake.
        /// </summary>
        public static string Remake {
            get {
                return ResourceManager.GetString("Remake", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Canceled.
        /// </summary>
        public static string Canceled {
            get {
                return ResourceManager.GetString("Canceled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Search.
        /// </summary>
        public static string Search {
            get {
                return ResourceManager.GetString("Search", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Choose a subject....
        /// </summary>
        public static string ChooseSubject {
            get {
                return ResourceManager.GetString("ChooseSubject", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Choose a type...
        /// </summary>
        public static string ChooseType {
            get {
                return ResourceManager.GetString("ChooseType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Choose a subtype....
        /// </summary>
        public static string ChooseSubtype {
            get {
                return ResourceManager.GetString("ChooseSubtype", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Choose a teacher....
        /// </summary>
        public static string ChooseTeacher {
            get {
                return ResourceManager.GetString("ChooseTeacher", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Choose a date....
        /// </summary>
        public static string ChooseDate {
            get {
                return ResourceManager.GetString("ChooseDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на State.
        /// </summary>
        public static string ChooseState {
            get {
                return ResourceManager.GetString("ChooseState", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Country.
        /// </summary>
        public static string ChooseCountry {
            get {
                return ResourceManager.GetString("ChooseCountry", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Please select your country from the following list.
        /// </summary>
        public static string ChooseYourCountry {
            get {
                return ResourceManager.GetString("ChooseYourCountry", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Choose a class.
        /// </summary>
        public static string ChooseClass {
            get {
                return ResourceManager.GetString("ChooseClass", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Nothing to select!.
        /// </summary>
        public static string NothingToSelect {
            get {
                return ResourceManager.GetString("NothingToSelect", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Change user picture.
        /// </summary>
        public static string ChangeUserPicture {
            get {
                return ResourceManager.GetString("ChangeUserPicture", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Pick from gallery.
        /// </summary>
        public static string PickFromGallery {
            get {
                return ResourceManager.GetString("PickFromGallery", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Gallery.
        /// </summary>
        public static string Gallery {
            get {
                return ResourceManager.GetString("Gallery", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Pick from files.
        /// </summary>
        public static string PickFromFiles {
            get {
                return ResourceManager.GetString("PickFromFiles", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Take a photo.
        /// </summary>
        public static string TakePhoto {
            get {
                return ResourceManager.GetString("TakePhoto", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Camera.
        /// </summary>
        public static string Camera {
            get {
                return ResourceManager.GetString("Camera", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Enter verification code:.
        /// </summary>
        public static string EnterVerificationCode {
            get {
                return ResourceManager.GetString("EnterVerificationCode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Next code will be avalable through.
        /// </summary>
        public static string NextCodeWillBeThrough {
            get {
                return ResourceManager.GetString("NextCodeWillBeThrough", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на sec..
        /// </summary>
        public static string SecondsShort {
            get {
                return ResourceManager.GetString("SecondsShort", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на second.
        /// </summary>
        public static string SecondDec {
            get {
                return ResourceManager.GetString("SecondDec", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на seconds.
        /// </summary>
        public static string SecondDecPl0 {
            get {
                return ResourceManager.GetString("SecondDecPl0", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на seconds.
        /// </summary>
        public static string SecondDecPl2 {
            get {
                return ResourceManager.GetString("SecondDecPl2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Campus.
        /// </summary>
        public static string Campus {
            get {
                return ResourceManager.GetString("Campus", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на VC Campus(совместновместимые с Windows).
        /// </summary>
        public static string CampusVC {
            get {
                return ResourceManager.GetString("CampusVC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на VC Other(при выборе IP-адреса Кампуса).
        /// </summary>
        public static string OtherVC {
            get {
                return ResourceManager.GetString("OtherVC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на VC.
        /// </summary>
        public static string VC {
            get {
                return ResourceManager.GetString("VC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Widgets.
        /// </summary>
        public static string Widgets {
            get {
                return ResourceManager.GetString("Widgets", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Calendar.
        /// </summary>
        public static string Calendar {
            get {
                return ResourceManager.GetString("Calendar", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Courses.
        /// </summary>
        public static string Courses {
            get {
                return ResourceManager.GetString("Courses", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Home.
        /// </summary>
        public static string Home {
            get {
                return ResourceManager.GetString("Home", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Settings.
        /// </summary>
        public static string Settings {
            get {
                return ResourceManager.GetString("Settings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Will start in.
        /// </summary>
        public static string WillStartInLC {
            get {
                return ResourceManager.GetString("WillStartInLC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Connecting to classroom....
        /// </summary>
        public static string Connecting {
            get {
                return ResourceManager.GetString("Connecting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Connected.
        /// </summary>
        public static string Connected {
            get {
                return ResourceManager.GetString("Connected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на No Internet connection.
        /// </summary>
        public static string NoInternet {
            get {
                return ResourceManager.GetString("NoInternet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Join rejected.
        /// </summary>
        public static string JoinRejected {
            get {
                return ResourceManager.GetString("JoinRejected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Joined.
        /// </summary>
        public static string ClassroomJoined {
            get {
                return ResourceManager.GetString("ClassroomJoined", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Please keep Campus app in foreground..
        /// </summary>
        public static string KeepInForeground {
            get {
                return ResourceManager.GetString("KeepInForeground", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Banned by teacher.
        /// </summary>
        public static string BannedByTeacher {
            get {
                return ResourceManager.GetString("BannedByTeacher", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Banned for 15 minutes.
        /// </summary>
        public static string BannedByTimeout {
            get {
                return ResourceManager.GetString("BannedByTimeout", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ends in.
        /// </summary>
        public static string HasStartedLC {
            get {
                return ResourceManager.GetString("HasStartedLC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Will end in.
        /// </summary>
        public static string IsEndingLC {
            get {
                return ResourceManager.GetString("IsEndingLC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ended.
        /// </summary>
        public static string HasPassedLC {
            get {
                return ResourceManager.GetString("HasPassedLC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Test has started. 30 minutes to pass..
        /// </summary>
        public static string TestHasStarted {
            get {
                return ResourceManager.GetString("TestHasStarted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Campus – Act! Connect! Enjoy!.
        /// </summary>
        public static string LocalPushTitle {
            get {
                return ResourceManager.GetString("LocalPushTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на No upcoming events found.
        /// </summary>
        public static string NoUpcomingEvents {
            get {
                return ResourceManager.GetString("NoUpcomingEvents", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Event is not upcoming. Sorry :(.
        /// </summary>
        public static string EventIsNotUpcoming {
            get {
                return ResourceManager.GetString("EventIsNotUpcoming", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на There are no events to show..
        /// </summary>
        public static string NoEventsToShowUC {
            get {
                return ResourceManager.GetString("NoEventsToShowUC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на There are no tests to show..
        /// </summary>
        public static string NoTestsToShowUC {
            get {
                return ResourceManager.GetString("NoTestsToShowUC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на There are no homeworks to show..
        /// </summary>
        public static string NoHomeworksToShowUC {
            get {
                return ResourceManager.GetString("NoHomeworksToShowUC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на There are no grades to show..
        /// </summary>
        public static string NoGradesToShowUC {
            get {
                return ResourceManager.GetString("NoGradesToShowUC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на There are no notifications to show..
        /// </summary>
        public static string NoNotificationsToShowUC {
            get {
                return ResourceManager.GetString("NoNotificationsToShowUC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на There are no roles to show..
        /// </summary>
        public static string NoRolesToShowUC {
            get {
                return ResourceManager.GetString("NoRolesToShowUC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Notifications.
        /// </summary>
        public static string Notifications {
            get {
                return ResourceManager.GetString("Notifications", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Notification.
        /// </summary>
        public static string Notification {
            get {
                return ResourceManager.GetString("Notification", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на minutes.
        /// </summary>
        public static string MinLC {
            get {
                return ResourceManager.GetString("MinLC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на sec..
        /// </summary>
        public static string SecLC {
            get {
                return ResourceManager.GetString("SecLC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Join.
        /// </summary>
        public static string Join {
            get {
                return ResourceManager.GetString("Join", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Join.
        /// </summary>
        public static string JoinUC {
            get {
                return ResourceManager.GetString("JoinUC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на CAN&apos;T JOIN.
        /// </summary>
        public static string CanNotJoin {
            get {
                return ResourceManager.GetString("CanNotJoin", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на CAN&apos;T SUBMIT.
        /// </summary>
        public static string CanNotSubmit {
            get {
                return ResourceManager.GetString("CanNotSubmit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Visit event page to access test.
        /// </summary>
        public static string VisitEventPage {
            get {
                return ResourceManager.GetString("VisitEventPage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Test.
        /// </summary>
        public static string Test {
            get {
                return ResourceManager.GetString("Test", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Tests.
        /// </summary>
        public static string Tests {
            get {
                return ResourceManager.GetString("Tests", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Schedule.
        /// </summary>
        public static string Schedule {
            get {
                return ResourceManager.GetString("Schedule", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Past Tests.
        /// </summary>
        public static string PastTests {
            get {
                return ResourceManager.GetString("PastTests", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Mock tests.
        /// </summary>
        public static string MockTests {
            get {
                return ResourceManager.GetString("MockTests", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Details.
        /// </summary>
        public static string Details {
            get {
                return ResourceManager.GetString("Details", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Attached lesson.
        /// </summary>
        public static string AttachedLesson {
            get {
                return ResourceManager.GetString("AttachedLesson", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Download.
        /// </summary>
        public static string Download {
            get {
                return ResourceManager.GetString("Download", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Load more.
        /// </summary>
        public static string LoadMore {
            get {
                return ResourceManager.GetString("LoadMore", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Start.
        /// </summary>
        public static string Start {
            get {
                return ResourceManager.GetString("Start", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Back.
        /// </summary>
        public static string Back {
            get {
                return ResourceManager.GetString("Back", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Next.
        /// </summary>
        public static string Next {
            get {
                return ResourceManager.GetString("Next", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Done.
        /// </summary>
        public static string Done {
            get {
                return ResourceManager.GetString("Done", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Type your answer here....
        /// </summary>
        public static string TypeYourAnswerHere {
            get {
                return ResourceManager.GetString("TypeYourAnswerHere", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Nothing was typed!.
        /// </summary>
        public static string NothingWasTyped {
            get {
                return ResourceManager.GetString("NothingWasTyped", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Please enter a valid answer!.
        /// </summary>
        public static string EnterValidAnswer {
            get {
                return ResourceManager.GetString("EnterValidAnswer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на End test? Time is out! Your results will start uploading. You won&apos;t be able to continue your test..
        /// </summary>
        public static string TimeToEndTheTest {
            get {
                return ResourceManager.GetString("TimeToEndTheTest", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Test time is out in 60 sec..
        /// </summary>
        public static string TimeIsEnding {
            get {
                return ResourceManager.GetString("TimeIsEnding", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Test is fully completed!.
        /// </summary>
        public static string TestIsCompleted {
            get {
                return ResourceManager.GetString("TestIsCompleted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Congratulation! You finished the test on .
        /// </summary>
        public static string TestIsFinished {
            get {
                return ResourceManager.GetString("TestIsFinished", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Test is ended!.
        /// </summary>
        public static string TestHasEnded {
            get {
                return ResourceManager.GetString("TestHasEnded", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Sorry! You have no more time to complete the test..
        /// </summary>
        public static string YouAreOutOfTime {
            get {
                return ResourceManager.GetString("YouAreOutOfTime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на You finished the test on .
        /// </summary>
        public static string YouFinishedTest {
            get {
                return ResourceManager.GetString("YouFinishedTest", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на No answered questions were found!.
        /// </summary>
        public static string NoAnsweredQuestionsFound {
            get {
                return ResourceManager.GetString("NoAnsweredQuestionsFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Test is partially completed. It is recommended to answer to all questions..
        /// </summary>
        public static string TestIsPartiallyCompleted {
            get {
                return ResourceManager.GetString("TestIsPartiallyCompleted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Test is fully completed! If you want to finish this test anyway, click the end test button.
        /// </summary>
        public static string TestIsFullyCompleted {
            get {
                return ResourceManager.GetString("TestIsFullyCompleted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Test was successfully uploaded.
        /// </summary>
        public static string TestWasSuccessfullyUploaded {
            get {
                return ResourceManager.GetString("TestWasSuccessfullyUploaded", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Sorry, your account is not ready, try to start test manually..
        /// </summary>
        public static string AccountIsNotReady {
            get {
                return ResourceManager.GetString("AccountIsNotReady", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Sorry, time for your test has expired. You didn&apos;t finish your test. Your results will not be uploaded..
        /// </summary>
        public static string YouAreTooLate {
            get {
                return ResourceManager.GetString("YouAreTooLate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Not all attachments were uploaded.
        /// </summary>
        public static string NotAllAttachmentsWereUploaded {
            get {
                return ResourceManager.GetString("NotAllAttachmentsWereUploaded", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Can not upload test results! Answers for all questions are required!.
        /// </summary>
        public static string TestWasntUploaded {
            get {
                return ResourceManager.GetString("TestWasntUploaded", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Your result:.
        /// </summary>
        public static string YourResult {
            get {
                return ResourceManager.GetString("YourResult", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на You are awesome!.
        /// </summary>
        public static string YouAreAwesome {
            get {
                return ResourceManager.GetString("YouAreAwesome", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Final result will be available later!.
        /// </summary>
        public static string FinalResultWillBeLatter {
            get {
                return ResourceManager.GetString("FinalResultWillBeLatter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Final result is available now!.
        /// </summary>
        public static string FinalResultWillBeNow {
            get {
                return ResourceManager.GetString("FinalResultWillBeNow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Final result:.
        /// </summary>
        public static string FinalResult {
            get {
                return ResourceManager.GetString("FinalResult", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Time spent.
        /// </summary>
        public static string TimeSpent {
            get {
                return ResourceManager.GetString("TimeSpent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Correct answers.
        /// </summary>
        public static string CorrectAnswers {
            get {
                return ResourceManager.GetString("CorrectAnswers", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Score.
        /// </summary>
        public static string Score {
            get {
                return ResourceManager.GetString("Score", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Pre score.
        /// </summary>
        public static string PreScore {
            get {
                return ResourceManager.GetString("PreScore", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Attachments.
        /// </summary>
        public static string Attachments {
            get {
                return ResourceManager.GetString("Attachments", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Comment.
        /// </summary>
        public static string Comment {
            get {
                return ResourceManager.GetString("Comment", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сommented.
        /// </summary>
        public static string Commented {
            get {
                return ResourceManager.GetString("Commented", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на In review.
        /// </summary>
        public static string InReview {
            get {
                return ResourceManager.GetString("InReview", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Teacher&apos;s comment.
        /// </summary>
        public static string TeacherComment {
            get {
                return ResourceManager.GetString("TeacherComment", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на file.
        /// </summary>
        public static string File {
            get {
                return ResourceManager.GetString("File", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на files.
        /// </summary>
        public static string Files {
            get {
                return ResourceManager.GetString("Files", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на No attachments....
        /// </summary>
        public static string NoAttachments {
            get {
                return ResourceManager.GetString("NoAttachments", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на You have no attachments yet...
        /// </summary>
        public static string NoAttachmentsYet {
            get {
                return ResourceManager.GetString("NoAttachmentsYet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на No teacher attachments....
        /// </summary>
        public static string NoTeacherAttachments {
            get {
                return ResourceManager.GetString("NoTeacherAttachments", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на All files were saved..
        /// </summary>
        public static string AllFilesSaved {
            get {
                return ResourceManager.GetString("AllFilesSaved", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на No files were saved!.
        /// </summary>
        public static string CanNotSaveFile {
            get {
                return ResourceManager.GetString("CanNotSaveFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на File doesn&apos;t exists in cache!.
        /// </summary>
        public static string FileNotExistsInCache {
            get {
                return ResourceManager.GetString("FileNotExistsInCache", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Can&apos;t open file!.
        /// </summary>
        public static string CanNotOpenFile {
            get {
                return ResourceManager.GetString("CanNotOpenFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на File&apos;t was deleted!.
        /// </summary>
        public static string CanNotDeleteFile {
            get {
                return ResourceManager.GetString("CanNotDeleteFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Add attachment.
        /// </summary>
        public static string AddAttachment {
            get {
                return ResourceManager.GetString("AddAttachment", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Choose the way.
        /// </summary>
        public static string ChooseTheWay {
            get {
                return ResourceManager.GetString("ChooseTheWay", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на + Add account.
        /// </summary>
        public static string AddAccount {
            get {
                return ResourceManager.GetString("AddAccount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Grades.
        /// </summary>
        public static string Grades {
            get {
                return ResourceManager.GetString("Grades", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Grade.
        /// </summary>
        public static string Grade {
            get {
                return ResourceManager.GetString("Grade", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Course.
        /// </summary>
        public static string Course {
            get {
                return ResourceManager.GetString("Course", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Average.
        /// </summary>
        public static string Average {
            get {
                return ResourceManager.GetString("Average", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Homework.
        /// </summary>
        public static string Homework {
            get {
                return ResourceManager.GetString("Homework", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Homeworks.
        /// </summary>
        public static string Homeworks {
            get {
                return ResourceManager.GetString("Homeworks", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Extra homeworks.
        /// </summary>
        public static string ExtraHomeworks {
            get {
                return ResourceManager.GetString("ExtraHomeworks", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Past homeworks.
        /// </summary>
        public static string PastHomeworks {
            get {
                return ResourceManager.GetString("PastHomeworks", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Lessons.
        /// </summary>
        public static string Lessons {
            get {
                return ResourceManager.GetString("Lessons", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Test grade.
        /// </summary>
        public static string TestGrade {
            get {
                return ResourceManager.GetString("TestGrade", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Test grades.
        /// </summary>
        public static string TestGrades {
            get {
                return ResourceManager.GetString("TestGrades", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Homework grades.
        /// </summary>
        public static string HomeworkGrades {
            get {
                return ResourceManager.GetString("HomeworkGrades", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Lesson grades.
        /// </summary>
        public static string LessonGrades {
            get {
                return ResourceManager.GetString("LessonGrades", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Tests grade.
        /// </summary>
        public static string TestsGrade {
            get {
                return ResourceManager.GetString("TestsGrade", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Can&apos;t get test results!.
        /// </summary>
        public static string CanNotGetTestResults {
            get {
                return ResourceManager.GetString("CanNotGetTestResults", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Nearest test:.
        /// </summary>
        public static string NearestTest {
            get {
                return ResourceManager.GetString("NearestTest", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на You absented the Test.
        /// </summary>
        public static string YouAbsentedTest {
            get {
                return ResourceManager.GetString("YouAbsentedTest", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Teacher&apos;s comment.
        /// </summary>
        public static string TeachersComment {
            get {
                return ResourceManager.GetString("TeachersComment", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Profile.
        /// </summary>
        public static string Profile {
            get {
                return ResourceManager.GetString("Profile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Privacy and security.
        /// </summary>
        public static string PrivacyAndSecurity {
            get {
                return ResourceManager.GetString("PrivacyAndSecurity", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Data and storage.
        /// </summary>
        public static string DataAndStorage {
            get {
                return ResourceManager.GetString("DataAndStorage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Privacy policy.
        /// </summary>
        public static string PrivacyPolicy {
            get {
                return ResourceManager.GetString("PrivacyPolicy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Terms of use.
        /// </summary>
        public static string TermsOfUse {
            get {
                return ResourceManager.GetString("TermsOfUse", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Cache.
        /// </summary>
        public static string Cache {
            get {
                return ResourceManager.GetString("Cache", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Clear cache.
        /// </summary>
        public static string ClearCache {
            get {
                return ResourceManager.GetString("ClearCache", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на item.
        /// </summary>
        public static string Item {
            get {
                return ResourceManager.GetString("Item", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на items.
        /// </summary>
        public static string Items {
            get {
                return ResourceManager.GetString("Items", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Every item was successfully dropped!.
        /// </summary>
        public static string SuccessfullyDropped {
            get {
                return ResourceManager.GetString("SuccessfullyDropped", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Looks like cache is empty!.
        /// </summary>
        public static string NothingToDelete {
            get {
                return ResourceManager.GetString("NothingToDelete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Use Photo.
        /// </summary>
        public static string UsePhoto {
            get {
                return ResourceManager.GetString("UsePhoto", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Logout.
        /// </summary>
        public static string Logout {
            get {
                return ResourceManager.GetString("Logout", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Test submit is not available! All answers are required!.
        /// </summary>
        public static string AllAnswersRequired {
            get {
                return ResourceManager.GetString("AllAnswersRequired", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на max pts.
        /// </summary>
        public static string MaxPoints {
            get {
                return ResourceManager.GetString("MaxPoints", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на pts.
        /// </summary>
        public static string Points {
            get {
                return ResourceManager.GetString("Points", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Scored!.
        /// </summary>
        public static string ScoredPointsInfo {
            get {
                return ResourceManager.GetString("ScoredPointsInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ?/?.
        /// </summary>
        public static string PointsNotFound {
            get {
                return ResourceManager.GetString("PointsNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Pn.
        /// </summary>
        public static string MondayShort {
            get {
                return ResourceManager.GetString("MondayShort", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Vt.
        /// </summary>
        public static string TuesdayShort {
            get {
                return ResourceManager.GetString("TuesdayShort", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Sr.
        /// </summary>
        public static string WednesdayShort {
            get {
                return ResourceManager.GetString("WednesdayShort", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ct.
        /// </summary>
        public static string ThursdayShort {
            get {
                return ResourceManager.GetString("ThursdayShort", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Pt.
        /// </summary>
        public static string FridayShort {
            get {
                return ResourceManager.GetString("FridayShort", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на St.
        /// </summary>
        public static string SaturdayShort {
            get {
                return ResourceManager.GetString("SaturdayShort", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Sp.
        /// </summary>
        public static string SundayShort {
            get {
                return ResourceManager.GetString("SundayShort", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ALL.
        /// </summary>
        public static string All {
            get {
                return ResourceManager.GetString("All", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Unknown.
        /// </summary>
        public static string Unknown {
            get {
                return ResourceManager.GetString("Unknown", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Online.
        /// </summary>
        public static string Online {
            get {
                return ResourceManager.GetString("Online", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Offline.
        /// </summary>
        public static string Offline {
            get {
                return ResourceManager.GetString("Offline", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Campus Mob UAT.
        /// </summary>
        public static string CampusMobUAT {
            get {
                return ResourceManager.GetString("CampusMobUAT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на This section is under development now..
        /// </summary>
        public static string UnderDevelopment {
            get {
                return ResourceManager.GetString("UnderDevelopment", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Chose.
        /// </summary>
        public static string Chose {
            get {
                return ResourceManager.GetString("Chose", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Not valid.
        /// </summary>
        public static string NotValid {
            get {
                return ResourceManager.GetString("NotValid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на School.
        /// </summary>
        public static string School {
            get {
                return ResourceManager.GetString("School", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Class.
        /// </summary>
        public static string Class {
            get {
                return ResourceManager.GetString("Class", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Upcoming Events.
        /// </summary>
        public static string UpcomingEvents {
            get {
                return ResourceManager.GetString("UpcomingEvents", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Your grades info.
        /// </summary>
        public static string YourGradesInfo {
            get {
                return ResourceManager.GetString("YourGradesInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Coming Soon.
        /// </summary>
        public static string ComingSoon {
            get {
                return ResourceManager.GetString("ComingSoon", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Symbols.
        /// </summary>
        public static string Symbols {
            get {
                return ResourceManager.GetString("Symbols", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Words.
        /// </summary>
        public static string Words {
            get {
                return ResourceManager.GetString("Words", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Lesson.
        /// </summary>
        public static string Lesson {
            get {
                return ResourceManager.GetString("Lesson", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Stages.
        /// </summary>
        public static string Stages {
            get {
                return ResourceManager.GetString("Stages", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Language.
        /// </summary>
        public static string Language {
            get {
                return ResourceManager.GetString("Language", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Choose localization:.
        /// </summary>
        public static string ChooseLocalization {
            get {
                return ResourceManager.GetString("ChooseLocalization", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Time limit.
        /// </summary>
        public static string JoinTimeLimit {
            get {
                return ResourceManager.GetString("JoinTimeLimit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Un-uploaded results.
        /// </summary>
        public static string UnUploadedResults {
            get {
                return ResourceManager.GetString("UnUploadedResults", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Upload.
        /// </summary>
        public static string Upload {
            get {
                return ResourceManager.GetString("Upload", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Logs.
        /// </summary>
        public static string Logs {
            get {
                return ResourceManager.GetString("Logs", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Logs enabled.
        /// </summary>
        public static string LogEnabled {
            get {
                return ResourceManager.GetString("LogEnabled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Share logs.
        /// </summary>
        public static string ShareLogs {
            get {
                return ResourceManager.GetString("ShareLogs", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Upcoming.
        /// </summary>
        public static string Upcoming {
            get {
                return ResourceManager.GetString("Upcoming", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Or.
        /// </summary>
        public static string Or {
            get {
                return ResourceManager.GetString("Or", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Live.
        /// </summary>
        public static string Live {
            get {
                return ResourceManager.GetString("Live", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на LIVE.
        /// </summary>
        public static string LiveUC {
            get {
                return ResourceManager.GetString("LiveUC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Upcoming and Live.
        /// </summary>
        public static string UpcomingOrLive {
            get {
                return ResourceManager.GetString("UpcomingOrLive", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Past.
        /// </summary>
        public static string Past {
            get {
                return ResourceManager.GetString("Past", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Share a problem with developers.
        /// </summary>
        public static string ShareProblem {
            get {
                return ResourceManager.GetString("ShareProblem", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Please, grant camera permission to use this feature.
        /// </summary>
        public static string CameraPermission {
            get {
                return ResourceManager.GetString("CameraPermission", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Please, grant camera permission to use this feature. You can enable it in your device data settings.
        /// </summary>
        public static string CameraSettingsPermission {
            get {
                return ResourceManager.GetString("CameraSettingsPermission", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Please, grant microphone permission to use this feature.
        /// </summary>
        public static string MicrophonePermission {
            get {
                return ResourceManager.GetString("MicrophonePermission", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Please, grant microphone permission to use this feature. You can enable it in your device data settings.
        /// </summary>
        public static string MicrophoneSettingsPermission {
            get {
                return ResourceManager.GetString("MicrophoneSettingsPermission", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ok.
        /// </summary>
        public static string Ok {
            get {
                return ResourceManager.GetString("Ok", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на TAP TO RECORD.
        /// </summary>
        public static string TapToRecord {
            get {
                return ResourceManager.GetString("TapToRecord", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на TAP TO STOP.
        /// </summary>
        public static string TapToStop {
            get {
                return ResourceManager.GetString("TapToStop", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на HH:mm.
        /// </summary>
        public static string TimeFormat {
            get {
                return ResourceManager.GetString("TimeFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на h:mmt.
        /// </summary>
        public static string ShortTimeFormat {
            get {
                return ResourceManager.GetString("ShortTimeFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на HH:mmt.
        /// </summary>
        public static string ScheduleIntervalFormat {
            get {
                return ResourceManager.GetString("ScheduleIntervalFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на t.
        /// </summary>
        public static string ScheduleTodayIntervalFormat {
            get {
                return ResourceManager.GetString("ScheduleTodayIntervalFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на dd MMM, dddd HH:mmt.
        /// </summary>
        public static string ScheduleMultiDaysIntervalFormat {
            get {
                return ResourceManager.GetString("ScheduleMultiDaysIntervalFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на MM/dd/yyyy.
        /// </summary>
        public static string ShortDateFormat {
            get {
                return ResourceManager.GetString("ShortDateFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на 12/31/2001.
        /// </summary>
        public static string BirthdaySampleFormat {
            get {
                return ResourceManager.GetString("BirthdaySampleFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на yyyy-MM-ddTHH:mm:ss.
        /// </summary>
        public static string BirthdayFormat {
            get {
                return ResourceManager.GetString("BirthdayFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на dd MMM.
        /// </summary>
        public static string DayMonthFormat {
            get {
                return ResourceManager.GetString("DayMonthFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на d MMM.
        /// </summary>
        public static string XamlDayMonthFormat {
            get {
                return ResourceManager.GetString("XamlDayMonthFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на dd MMM, dddd HH:mmt.
        /// </summary>
        public static string DayMonthTimeFormat {
            get {
                return ResourceManager.GetString("DayMonthTimeFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на dd MMM yyyy.
        /// </summary>
        public static string ScheduleDateFormat {
            get {
                return ResourceManager.GetString("ScheduleDateFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на dd MM, dddd.
        /// </summary>
        public static string ScheduleShortDateFormat {
            get {
                return ResourceManager.GetString("ScheduleShortDateFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на --.
        /// </summary>
        public static string NoFileSize {
            get {
                return ResourceManager.GetString("NoFileSize", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0}Kb.
        /// </summary>
        public static string FileSizeKbFormat {
            get {
                return ResourceManager.GetString("FileSizeKbFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0}Mb.
        /// </summary>
        public static string FileSizeMbFormat {
            get {
                return ResourceManager.GetString("FileSizeMbFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на mock.
        /// </summary>
        public static string Mock {
            get {
                return ResourceManager.GetString("Mock", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на submittable.
        /// </summary>
        public static string Submittable {
            get {
                return ResourceManager.GetString("Submittable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на homeworklike.
        /// </summary>
        public static string Homeworklike {
            get {
                return ResourceManager.GetString("Homeworklike", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на extra.
        /// </summary>
        public static string Extra {
            get {
                return ResourceManager.GetString("Extra", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Online test.
        /// </summary>
        public static string OnlineTest {
            get {
                return ResourceManager.GetString("OnlineTest", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Offline test.
        /// </summary>
        public static string OfflineTest {
            get {
                return ResourceManager.GetString("OfflineTest", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Live test.
        /// </summary>
        public static string LiveTest {
            get {
                return ResourceManager.GetString("LiveTest", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Mock test.
        /// </summary>
        public static string MockTest {
            get {
                return ResourceManager.GetString("MockTest", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Offline submittable test.
        /// </summary>
        public static string OfflineSubmittableTest {
            get {
                return ResourceManager.GetString("OfflineSubmittableTest", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Online homeworklike test.
        /// </summary>
        public static string OnlineHomeworklikeTest {
            get {
                return ResourceManager.GetString("OnlineHomeworklikeTest", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Online lesson.
        /// </summary>
        public static string OnlineLesson {
            get {
                return ResourceManager.GetString("OnlineLesson", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Offline lesson.
        /// </summary>
        public static string OfflineLesson {
            get {
                return ResourceManager.GetString("OfflineLesson", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Online homework.
        /// </summary>
        public static string OnlineHomework {
            get {
                return ResourceManager.GetString("OnlineHomework", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Offline homework.
        /// </summary>
        public static string OfflineHomework {
            get {
                return ResourceManager.GetString("OfflineHomework", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Online extra homework.
        /// </summary>
        public static string ExtraOnlineHomework {
            get {
                return ResourceManager.GetString("ExtraOnlineHomework", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Offline extra homework.
        /// </summary>
        public static string ExtraOfflineHomework {
            get {
                return ResourceManager.GetString("ExtraOfflineHomework", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Test info.
        /// </summary>
        public static string TestInfo {
            get {
                return ResourceManager.GetString("TestInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Lesson info.
        /// </summary>
        public static string LessonInfo {
            get {
                return ResourceManager.GetString("LessonInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Sorry, this link is incorrect. You can only join classrooms from your school..
        /// </summary>
        public static string VcsLinkIsIncorrect {
            get {
                return ResourceManager.GetString("VcsLinkIsIncorrect", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на No data to show.
        /// </summary>
        public static string NoData {
            get {
                return ResourceManager.GetString("NoData", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Test has no title.
        /// </summary>
        public static string EmptyTitle {
            get {
                return ResourceManager.GetString("EmptyTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Test has no teacher.
        /// </summary>
        public static string EmptyTeacher {
            get {
                return ResourceManager.GetString("EmptyTeacher", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Test has no subject.
        /// </summary>
        public static string EmptySubject {
            get {
                return ResourceManager.GetString("EmptySubject", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Test has no details.
        /// </summary>
        public static string EmptyDetails {
            get {
                return ResourceManager.GetString("EmptyDetails", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Entered data is not correct..
        /// </summary>
        public static string EmptyUsername {
            get {
                return ResourceManager.GetString("EmptyUsername", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Unknown Organization.
        /// </summary>
        public static string UnknownOrganization {
            get {
                return ResourceManager.GetString("UnknownOrganization", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Server connection error. Please wait for the data to be synchronized..
        /// </summary>
        public static string PleaseWait {
            get {
                return ResourceManager.GetString("PleaseWait", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Last name.
        /// </summary>
        public static string LastName {
            get {
                return ResourceManager.GetString("LastName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на First name.
        /// </summary>
        public static string FirstName {
            get {
                return ResourceManager.GetString("FirstName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Gender.
        /// </summary>
        public static string Gender {
            get {
                return ResourceManager.GetString("Gender", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Female.
        /// </summary>
        public static string Female {
            get {
                return ResourceManager.GetString("Female", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Male.
        /// </summary>
        public static string Male {
            get {
                return ResourceManager.GetString("Male", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Other.
        /// </summary>
        public static string OtherGender {
            get {
                return ResourceManager.GetString("OtherGender", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Date of birth.
        /// </summary>
        public static string DateOfBirth {
            get {
                return ResourceManager.GetString("DateOfBirth", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на First and/or last name can not be empty.
        /// </summary>
        public static string EmptyFirstOrLastName {
            get {
                return ResourceManager.GetString("EmptyFirstOrLastName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Incorrect date of birth format was enterred.
        /// </summary>
        public static string IncorrectDateOfBirthFormat {
            get {
                return ResourceManager.GetString("IncorrectDateOfBirthFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на You&apos;ve already submitted results of this test! You can submit another file for review..
        /// </summary>
        public static string TestAlreadySubmitted {
            get {
                return ResourceManager.GetString("TestAlreadySubmitted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на You can&apos;t complete this test as it&apos;s over already!.
        /// </summary>
        public static string TestAlreadyOver {
            get {
                return ResourceManager.GetString("TestAlreadyOver", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Are you sure you want to leave this test?.
        /// </summary>
        public static string WantToLeaveTest {
            get {
                return ResourceManager.GetString("WantToLeaveTest", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Results will NOT be saved!.
        /// </summary>
        public static string ResultsWillNotSaved {
            get {
                return ResourceManager.GetString("ResultsWillNotSaved", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Code is incorrect.
        /// </summary>
        public static string CodeIsIncorrect {
            get {
                return ResourceManager.GetString("CodeIsIncorrect", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Couldn&apos;t verify this code.
        /// </summary>
        public static string CouldNotVerifyCode {
            get {
                return ResourceManager.GetString("CouldNotVerifyCode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Submit homework and wait for your grade!.
        /// </summary>
        public static string HomeworkInfo {
            get {
                return ResourceManager.GetString("HomeworkInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на These homeworks can&apos;t be submitted anymore!.
        /// </summary>
        public static string PastHomeworkInfo {
            get {
                return ResourceManager.GetString("PastHomeworkInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на You can submit this homework but won&apos;t receive a grade..
        /// </summary>
        public static string ExtraHomeworkInfo {
            get {
                return ResourceManager.GetString("ExtraHomeworkInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Attach your task файл.
        /// </summary>
        public static string AttachYourTask {
            get {
                return ResourceManager.GetString("AttachYourTask", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Your attachments.
        /// </summary>
        public static string YourAttachments {
            get {
                return ResourceManager.GetString("YourAttachments", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Type optional comment here....
        /// </summary>
        public static string TypeOptionalCommentHere {
            get {
                return ResourceManager.GetString("TypeOptionalCommentHere", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на first letter of the day title like on calendar header (eg: M T W T F S S).
        /// </summary>
        public static string UseFirstLatterOfDayName {
            get {
                return ResourceManager.GetString("UseFirstLatterOfDayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Your Test Results will be automatically uploaded and you would be able to retrieve grades soon. Please do not close the app until all results are uploaded..
        /// </summary>
        public static string TestsAutomaticallyUploaded {
            get {
                return ResourceManager.GetString("TestsAutomaticallyUploaded", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Loading...
        /// </summary>
        public static string LoadingStateInitializing {
            get {
                return ResourceManager.GetString("LoadingStateInitializing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Loading...
        /// </summary>
        public static string LoadingStateLoading {
            get {
                return ResourceManager.GetString("LoadingStateLoading", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Something went wrong.
        /// </summary>
        public static string LoadingStateError {
            get {
                return ResourceManager.GetString("LoadingStateError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на No data to show.
        /// </summary>
        public static string LoadingStateNoData {
            get {
                return ResourceManager.GetString("LoadingStateNoData", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Choose school.
        /// </summary>
        public static string ChooseSchool {
            get {
                return ResourceManager.GetString("ChooseSchool", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Show all.
        /// </summary>
        public static string ShowAll {
            get {
                return ResourceManager.GetString("ShowAll", resourceCulture);
            }
        }
    }
}
