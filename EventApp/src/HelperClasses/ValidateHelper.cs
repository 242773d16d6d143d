namespace EventApp.HelperClasses
{
    public static class ValidateHelper
    {
        /// <summary>
        /// A position on earth that is not the unset 0,0.
        /// </summary>
        public static bool IsValidLatLang(double latitude, double longitude)
        {
            return latitude >= -90 && latitude <= 90 && longitude >= -180 && longitude <= 180 && !(latitude == 0 && longitude == 0);
        }
    }
}
