/*
 * Runs the Android start-up sequence. It starts App Center with analytics and crash reporting,
 * then runs the shared core bootstrapper. Last, it registers the custom font files under integer
 * ids so that later FontManager.Get calls by id can find them.
 */
using System;
using System.Net.Http;
using Android.App;
using Android.Content;
using Refit;
using Microsoft.AppCenter.Crashes;
using Ralrarex.Droid.Utils;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using CORE;

namespace Droid
{
    public static class AppBootstrapperDroid
    {
        public static void Initialize()
        {
			AppCenter.Start("00000000-0000-0000-0000-000000000000",
                   typeof(Analytics), typeof(Microsoft.AppCenter.Crashes.Crashes));

            
            CORE.AppBootstrapper.Initialize();


            InitFonts();
        }


        /// <summary>
        /// All fonts share one try block, so when one file fails, the error is logged and every
        /// font after it in the list stays unregistered, while earlier ones remain usable.
        /// </summary>
        static void InitFonts() {
            try
            {
                FontManager.Add((int)CustomFonts.MyriadProCond, "Fonts/MyriadProCond.ttf");
                FontManager.Add((int)CustomFonts.MyriadProBold, "Fonts/MyriadProBold.ttf");
                FontManager.Add((int)CustomFonts.MyriadProRegular, "Fonts/MyriadProRegular.ttf");
                FontManager.Add((int)CustomFonts.RobotoBold, "Fonts/Roboto-Bold.ttf");
                FontManager.Add((int)CustomFonts.HelveticaneueltstdCn, "Fonts/helveticaneueltstd-cn.ttf");
                FontManager.Add((int)CustomFonts.HelveticaneueltstdBdcn, "Fonts/helveticaneueltstd-bdcn.ttf");
                FontManager.Add((int)CustomFonts.TstarProRegular, "Fonts/TSTARPRO-Regular.ttf");
                FontManager.Add((int)CustomFonts.TstarProBold, "Fonts/TSTARPRO-Bold.ttf");
                FontManager.Add((int)CustomFonts.TstarProBMedium, "Fonts/TSTARPRO-Medium.ttf");
                FontManager.Add((int)CustomFonts.TstarProHeadline, "Fonts/TSTARPRO-Headline.ttf");
            }
            catch (Exception ex)
            {
                DeviceLog.Log(ex);
            }
        }
    }
}
