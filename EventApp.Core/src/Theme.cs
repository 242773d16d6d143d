/*
 * Holds the event's colors. Each can be set directly or given as a hex string, which is turned
 * into an MvxColor the first time that color is read.
 */
using EventApp.Core.Lib;
using EventApp.Core.Lib.Extensions;

using MvvmCross.Platform.UI;

namespace EventApp.Core
{
    public class Theme
    {
        private MvxColor _primaryColor;
        private MvxColor _secondaryColor;
        private MvxColor _tabbarColor;
        private MvxColor _countDownBackgroundColor;

        public string HexPrimaryColor { get; set; }
        public string HexSecondaryColor { get; set; }
        public string HexTabbarColor { get; set; }
        public string HexCountDownBackgroundColor { get; set; }

        public MvxColor PrimaryColor
        {
            get
            {
                // The hex value is parsed only while no color is stored; once a color is stored,
                // later changes to HexPrimaryColor have no effect. The demo event sets its colors
                // directly, so its hex strings are never read.
                if (_primaryColor == null)
                {
                    _primaryColor = HexPrimaryColor.HexToMvxColor();
                }
                return _primaryColor;
            }
            // Assigning null makes the next read parse the hex string again.
            set { _primaryColor = value; }
        }

        public MvxColor SecondaryColor
        {
            get
            {
                // The same lazy rule as for PrimaryColor applies to each of the colors below.
                if (_secondaryColor == null)
                {
                    _secondaryColor = HexSecondaryColor.HexToMvxColor();
                }
                return _secondaryColor;
            }
            set { _secondaryColor = value; }
        }

        public MvxColor TabbarColor
        {
            get
            {
                if (_tabbarColor == null)
                {
                    _tabbarColor = HexTabbarColor.HexToMvxColor();
                }
                return _tabbarColor;
            }
            set { _tabbarColor = value; }
        }

        public MvxColor CountDownBackgroundColor
        {
            get
            {
                if (_countDownBackgroundColor == null)
                {
                    _countDownBackgroundColor = HexCountDownBackgroundColor.HexToMvxColor();
                }
                return _countDownBackgroundColor;
            }
            set { _countDownBackgroundColor = value; }
        }

        public Style Style { get; set; }
    }
}
