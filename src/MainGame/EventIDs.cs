/*
 * Holds event names as string constants whose values equal their own identifiers, split by blank
 * lines into three groups.
 */
namespace MainGame
{
    public static class EventIDs
    {
        public const string OPEN_MAIN_UI = "OPEN_MAIN_UI";
        public const string OPEN_GAME_UI = "OPEN_GAME_UI";
        public const string GAME_START = "GAME_START";
        public const string TAP_SWITCH = "TAP_SWITCH";
        public const string GAME_OVER = "GAME_OVER";
        public const string NORMAL_END = "NORMAL_END";
        public const string NEW_HIGH_SCORE = "NEW_HIGH_SCORE";
        public const string RESET_GAME = "RESET_GAME";

        /// <summary>
        /// As const strings these values are compiled into referencing code, so a changed value
        /// reaches other assemblies only after they are rebuilt.
        /// </summary>
        public const string PASS_FAR = "PASS_FAR";
        public const string PASS_NEAR = "PASS_NEAR";
        public const string UPDATE_SCORE = "UPDATE_SCORE";
        public const string PLAY_CLICK_AUDIO = "PLAY_CLICK_AUDIO";
        public const string LOAD_VIEW_END = "LOAD_VIEW_END";

        public const string RE_RANDOM_CAR = "RE_RANDOM_CAR";
        public const string UPDATE_BEST_SCORE = "UPDATE_BEST_SCORE";
    }
}
