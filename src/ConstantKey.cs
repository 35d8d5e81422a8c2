/// <summary>
/// Holds the string keys the game uses as identifiers, such as PlayerPrefs keys; GameEditor uses
/// TUTORIAL_02_DATA to read PlayerPrefs. The fields are public static and not readonly, so any code
/// can reassign a key at run time, and every later lookup through that field then uses the new
/// value.
/// </summary>
public class ConstantKey {

	public static string HIGH_SCORE     = "HIGH_SCORE";
    public static string CURRENT_SCORE  = "CURRENT_SCORE";

    public static string CURRENT_GAME_GRID  = "CURRENT_GAME_GRID";
    public static string CURRENT_BOTTOM_BLOCK = "CURRENT_BOTTOM_BLOCK";
    public static string CURRENT_USED_BOTTOM_BLOCK = "CURRENT_USED_BOTTOM_BLOCK";

    public static string SOUND_STATUS	= "SOUND_STATUS";
	public static string MUSIC_STATUS	= "MUSIC_STATUS";

	public static string TUTORIAL_01_PASSED = "TUTORIAL_01_PASSED";
	public static string TUTORIAL_02_PASSED = "TUTORIAL_02_PASSED";
	public static string TUTORIAL_03_PASSED = "TUTORIAL_03_PASSED";

	public static string TUTORIAL_01_DATA 	= "TUTORIAL_01_DATA";
	public static string TUTORIAL_02_DATA 	= "TUTORIAL_02_DATA";
	public static string TUTORIAL_03_DATA 	= "TUTORIAL_03_DATA";

	public static string CONFIG_RULE_01 	= "CONFIG_RULE_01";
	public static string CONFIG_RULE_02 	= "CONFIG_RULE_02";
	public static string CONFIG_RULE_03 	= "CONFIG_RULE_03";

	#region AB testing
		public static string ROAD_MAP 			= "ROAD_MAP";
	#endregion

	#region Admob
		public static string BANNER 		= "BANNER";
		public static string FULLSCREEN 	= "FULLSCREEN";
		public static string VIDEO 			= "VIDEO";
		public static string INTERVAL_TIME 	= "INTERVAL_TIME";
	#endregion

	#region Tutorial
		public static string BLOCK_ROTATION 		= "BLOCK_ROTATION";
		public static string BLOCK_SHOW_INTERVAL 	= "BLOCK_SHOW_INTERVAL";
		public static string COUNT_BL_ROT   		= "COUNT_BL_ROT";
		public static string COUNT_BL_DROPPED   	= "COUNT_BL_DROPPED";
		public static string SHOW_TUT_ROT_TIME		= "SHOW_TUT_ROT_TIME";
	#endregion
	
		/// <summary>
		/// From here on the values are lowercase and need not match the field name, so search for
		/// the value when tracing where a stored key comes from.
		/// </summary>
		public static string APP_URL = "app_url";

        public static string SHARE_SUBJECT = "share_subject";
        public static string SHARE_BODY = "share_body";

        /// <summary>
        /// These values drop the Analystic suffix; e.g. high_score_Analystic holds "high_score".
        /// </summary>
        public static string high_score_Analystic = "high_score";
        public static string time_play_Analystic = "time_play";
        public static string score_Analystic = "score";
        public static string spawn_num_Analystic = "spawn_num";
        public static string num_play_Analystic = "num_play";
    }
