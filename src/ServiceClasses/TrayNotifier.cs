/*
 * Shows a promotional coupon as a tray balloon. FetchRandomCoupon acts only when
 * ExamViewModel.Instance.RefreshLicense returns false. It then downloads a JSON list of
 * PromotionInfo from a decrypted base URL with the app code name appended, picks one entry at
 * random, creates the tray icon and shows the balloon. Clicking either the icon or the balloon
 * opens the chosen coupon's Url. Any download or parse failure is swallowed and no icon is
 * created.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Newtonsoft.Json;
using Simulator.DataClasses;
using Simulator.Properties;
using Simulator.ServiceClasses;

namespace Simulator.ServiceClasses
{
    public class TrayNotifier
    {
        private System.Windows.Forms.NotifyIcon taskbarIcon;
        /// <summary>
        /// Stays null until a fetch succeeds. The click handlers read it without a check.
        /// </summary>
        private PromotionInfo coupon = null;
        private void InitializeNotification(string tooltip)
        {
            taskbarIcon = new System.Windows.Forms.NotifyIcon();
            taskbarIcon.Icon = Resources.AppIco;
            taskbarIcon.BalloonTipIcon = System.Windows.Forms.ToolTipIcon.Info;
            taskbarIcon.Text = tooltip;
            taskbarIcon.Visible = true;

            taskbarIcon.BalloonTipClicked += TaskbarIcon_BalloonTipClicked;
            taskbarIcon.Click += TaskbarIcon_Click;
        }

        /// <summary>
        /// coupon is set before the icon exists, so clicks always have a coupon.
        /// </summary>
        private void TaskbarIcon_Click(object sender, EventArgs e)
        {
            DialogService.OpenUrl(coupon.Url);
        }

        private void TaskbarIcon_BalloonTipClicked(object sender, EventArgs e)
        {
            DialogService.OpenUrl(coupon.Url);
        }

        private void Notification(string title,string content)
        {
            // Asks for the balloon to stay up for 3000 ms.
            taskbarIcon.ShowBalloonTip(3000, title, content, System.Windows.Forms.ToolTipIcon.Info);
        }


        public void FetchRandomCoupon()
        {
            if (!ExamViewModel.Instance.RefreshLicense())
            {
                try
                {
                    System.Net.WebClient client = new System.Net.WebClient();
                    try
                    {
                        string downloadString = client.DownloadString(StringHelpers.DecryptAes("zZF2oAnT/aVqftbG5elQZefCyB4CVqYR5EjiI/Tv+OdwS1jF4KUN9P4lFRDgeGsP") + Resources.AppCodeName);
                        List<PromotionInfo> coupons = JsonConvert.DeserializeObject<List<PromotionInfo>>(downloadString);
                        // A null or empty list leaves the tray untouched.
                        if (null != coupons && 0 < coupons.Count)
                        {
                            Random random = new Random();
                            // The upper bound is exclusive, so with 3 coupons the index is 0, 1 or
                            // 2.
                            int index = random.Next(0, coupons.Count);
                            coupon = coupons[index];
                            // Each successful call creates a new NotifyIcon and overwrites the
                            // field.
                            InitializeNotification(coupon.Product);
                            Notification(coupon.Title, coupon.Text + "\r\nCoupon: " + coupon.Coupon);
                        }
                    }
                    catch (Exception) { }
                }
                catch
                {
                    // Eat the exception.
                }

            }
        }
    }
}
