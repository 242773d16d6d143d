namespace RenleDex.Standard.HelperClasses
{
    public struct FontAwesomeHelper
    {
        public const string bar_chart = "\uf080";
        public const string info = "\uf129";
        public const string comments_o = "\uf0e6";
        public const string list_ol = "\uf0cb";
        public const string check = "\uf00c";
        public const string sort_amount_desc = "\uf161";
        public const string sliders = "\uf1de";
        public const string folder_open = "\uf07c";
        public const string check_circle_o = "\uf05d";
        public const string check_circle = "\uf058";
        public const string times_circle_o = "\uf05c";
        public const string angle_right = "\uf105";
        public const string angle_left = "\uf104";
        public const string bars = "\uf0c9";
        public const string dot_circle_o = "\uf192";
        public const string circle_o = "\uf10c";
        public const string square_o = "\uf096";
        public const string check_square = "\uf14a";
        public const string times = "\uf00d";
        public const string times_circle = "\uf057";
        /// <summary>
        /// The leading underscore is needed because lock is a C# keyword.
        /// </summary>
        public const string _lock = "\uf023";
        public const string angle_down = "\uf107";
        public const string user_circle = "\uf2bd";
        public const string bell = "\uf0f3";
        public const string fa_sign_out = "\uf08b";
        /// <summary>
        /// Same character as angle_right, so either name produces the same glyph.
        /// </summary>
        public const string fa_angle_right = "\uf105";
        public const string block = "\uf05e";
        public const string unblock = "\uf13e";
        public const string calendar = "\uf073";
        public const string info_circle = "\uf05a";
        public const string share_square_o = "\uf045";
        public const string play_circle = "\uf144";
        public const string clock_o = "\uf017";
        public const string filter = "\uf0b0";
        public const string globe = "\uf0ac";
        public const string chevron_down = "\uf078";
        public const string angle_up = "\uf106";
        public const string bookmark = "\uf02e";
        public const string bookmark_o = "\uf097";
        public const string star_icon = "\uf006";
        public const string addcalendaricon = "\uf271";
        public const string comments = "\uf086";
        public const string circle = "\uf111";
        public const string desktop = "\uf108";
        public const string pause = "\uf04c";
        public const string smile_o = "\uF118";
    }
}
