/*
 * Holds report data for display and upload. Report pairs a display name and a date string with a
 * ReportModel, whose text fields start empty rather than null. The model also turns stored image
 * paths into ImageViewModel objects. The working-point graph becomes one image and the
 * installation overview one per path. Each is read from file storage, downsampled to 720 by 720
 * and rotated by what BaseActivityExtensions.GetRotateForImage returns for that path.
 */
using CORE.Services.Dto;
using CORE.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;

using static CORE.ViewModels.ImageViewModel;

namespace CORE
{
    public class Report
    {
        public string Name { get; set; }
        /// <summary>
        /// The date is kept here as text, unlike the nullable DateTime in ReportModel.
        /// </summary>
        public string Date { get; set; }

        public ReportModel Info{ get; set; }
    }

    public class ReportModel
    {
        public int Id { get; set; }
        public DateTime? Date { get; set; }
        public string Name { get; set; } = "";
        public string Company { get; set; } = "";
        public string Address { get; set; } = "";
        public string Installer { get; set; } = "";
        public string PumpName { get; set; } = "";
        public string PumpModel { get; set; } = "";
        public string PumpSerie { get; set; } = "";
        public string InstallationId { get; set; } = "";
        public List<string> InstallationOverview { get; set; } = new List<string>();
        public string Worktime { get; set; } = "";
        public string Volume { get; set; } = "";
        public string Shutdowns { get; set; } = "";
        public string Pressure { get; set; } = "";
        public string TotalEnergy { get; set; } = "";
        public string Rotation { get; set; } = "";
        public string OperatingMode { get; set; } = "";
        public string WorkingPoint { get; set; } = "";
        public string Power { get; set; } = "";
        public string RotorBlocks { get; set; } = "";
        public string StepLosses { get; set; } = "";
        public string UnderVolt { get; set; } = "";
        public string OverVolt { get; set; } = "";
        public string Email { get; set; } = "";
        public string Notes { get; set; } = "";

        /// <summary>
        /// WorkingPoint is treated as the graph's image path, and the same string decides the
        /// rotation.
        /// </summary>
        public ImageViewModel GetGraphImg()
        {
            return new ImageViewModel
            {
                Url = WorkingPoint,
                Storage = StorageType.File,
                DownsampleHeight = 720,
                DownsampleWidth = 720,
                Rotation = BaseActivityExtensions.GetRotateForImage(WorkingPoint)
            };
        }

        public List<ImageViewModel> GetInstallationOverview()
        {
            // Builds a new list on each call in stored order, so an empty overview yields an empty
            // list.
            return InstallationOverview.Select(img => new ImageViewModel
            {
                Url = img,
                Storage = StorageType.File,
                DownsampleHeight = 720,
                DownsampleWidth = 720,
                Rotation = BaseActivityExtensions.GetRotateForImage(img)
            }).ToList();
        }

        public ReportGps Gps { get; set; }

        public bool SendEmail { get; set; }
    }
}
