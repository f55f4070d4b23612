/*
 * Report record exchanged with the service, holding installation, pump and reading details plus a
 * note, a gps object and a list of upload_files strings.
 */
using System.Collections.Generic;
using CORE.Model;
using CORE.Services;

namespace CORE.Services.Dto
{
    public class ReportDto
    {
        public int id { get; set; }   

        public string report_name { get; set; }        

        public int created_at { get; set; }       

        public string company_name { get; set; }

        public string adr_pomp_inst { get; set; }

        public ReportGps gps { get; set; } 

        public string name { get; set; }

        public string time_function { get; set; }

        public string on_number { get; set; }

        /// <summary>
        /// Readings such as consumption, volume, pressure and engine speed travel as strings, so
        /// any number parsing is left to the code that reads them.
        /// </summary>
        public string total_consumtion { get; set; }

        public string mode_function { get; set; }

        public string volume { get; set; }

        public string pressure { get; set; }

        public string speed_engine { get; set; }

        public string inst_com_energy { get; set; }

        public string installation_id { get; set; }

        public string pump_name { get; set; }

        public string note { get; set; }

        public string email { get; set; }

        public string graphic { get; set; }

        public List<string> upload_files { get; set; }
    }
}
