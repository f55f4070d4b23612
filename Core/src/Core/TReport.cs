/*
 * Supplies the report screens' translated text. Every property is static and re-translates its key
 * through I18NPortable on each read, so values follow the current language. The class itself is
 * not static but has no instance members.
 */
using I18NPortable;
using CORE.Services.Dto;
using CORE.ViewModels;
using static CORE.ViewModels.ImageViewModel;

namespace CORE
{
    public class TReport
    {
        /// <summary>
        /// Property names do not always match their keys. ValuesSettings reads
        /// report_valueSettings, Notes reads report_note and LoadingData reads report_loading, so
        /// search by key text when editing resources.
        /// </summary>
        public static string Title => "report_title".Translate();
        public static string GenInfo => "report_genInfo".Translate();
        public static string Name => "report_name".Translate();
        public static string Date => "report_date".Translate();
        public static string Company => "report_company".Translate();
        public static string Address => "report_address".Translate();
        public static string Gps => "report_gps".Translate();
        public static string Installer => "report_installer".Translate();
        public static string NoInternet => "report_noInternet".Translate();
        public static string NoLocation => "report_noLocation".Translate();
        public static string ProdInfo => "report_prodInfo".Translate();
        public static string InstallationId => "report_installationId".Translate();
        public static string InstallationOverview => "report_installationOverview".Translate();
        public static string Photo => "report_photo".Translate();
        public static string Camera => "report_camera".Translate();
        public static string Gallery => "report_gallery".Translate();
        public static string ChooseSource => "report_choose_source".Translate();
        public static string ValuesSettings => "report_valueSettings".Translate();
        public static string Worktime => "report_worktime".Translate();
        public static string Volume => "report_volume".Translate();
        public static string Shutdowns => "report_shutdowns".Translate();
        public static string Pressure => "report_pressure".Translate();
        public static string TotalEnergy => "report_totalEnergy".Translate();
        public static string Rotation => "report_rotation".Translate();
        /// <summary>
        /// The key is passed exactly as written here, so the resource entry must use the same text.
        /// </summary>
        public static string OperatingMode => "report_operarionMode".Translate();
        public static string Energy => "report_energy".Translate();
        public static string Graph => "report_graph".Translate();
        public static string Power => "report_power".Translate();
        public static string AlarmLog => "report_alarmLog".Translate();
        public static string Times => "report_times".Translate();
        /// <summary>
        /// Client and technician signatures each have separate keys for the label and for starting
        /// a new signature.
        /// </summary>
        public static string SignClient => "report_signClient".Translate();
        public static string SignTehnician => "report_signTehnician".Translate();
        public static string SendEmail => "report_sendEmail".Translate();
        public static string SendEmailCheck => "report_sendEmailCheck".Translate();
        public static string Notes => "report_note".Translate();
        public static string Back => "report_back".Translate();
        public static string Next => "report_next".Translate();
        public static string Save => "report_save".Translate();
        public static string NewClientSign => "report_NewClientSign".Translate();
        public static string NewTehnicianSign => "report_NewTehnicianSign".Translate();
        public static string Clear => "report_clear".Translate();
        public static string SignHere => "report_signHere".Translate();
        public static string Max3img => "report_max3img".Translate();
        public static string DeleteImg => "report_deleteImg".Translate();
        /// <summary>
        /// Some keys use snake case, such as report_all_reports and report_choose_source, while
        /// most use camel case, so casing must be copied exactly.
        /// </summary>
        public static string AllReports => "report_all_reports".Translate();
        public static string View => "report_view".Translate();
        public static string LoadingData => "report_loading".Translate();
    }
}
