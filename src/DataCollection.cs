/*
 * Wraps GameAnalytics calls: a custom dimension that marks the user as student or teacher, design
 * events for ratings, and progression events for starting and completing activities and boss
 * fights.
 */
using GameAnalyticsSDK;

public class DataCollection
{
	private const string STUDENT = "student";
	private const string TEACHER = "teacher";
	private const string STUDENT_RATING = "student_rating";
	private const string TEACHER_EXCITEMENT_RATING = "teacher_excitement_rating";
	private const string TEACHER_TEACHING_RATING = "teacher_teaching_rating";
	private const string STUDENT_SESSION_TIME_SPENT = "student_time_spent";

	/// <summary>
	/// Both activity keys end with a space, and ids are appended straight after it.
	/// </summary>
	private const string ACTIVITY_GAMEID = "activity_gameID ";
	private const string ACTIVITY_UNITID = "activity_unitID ";
	private const string BOSS = "Boss";
	private const string DIFFICULTY = "Grade";

	public static void Initialize()
	{
		GameAnalytics.Initialize();
	}

	public static void SetStudent()
	{
		GameAnalytics.SetCustomDimension01(STUDENT);
	}

	public static void SetTeacher()
	{
		GameAnalytics.SetCustomDimension01(TEACHER);
	}

	public static void SetStudentRating(int aRating)
	{
		GameAnalytics.NewDesignEvent(STUDENT_RATING, aRating);
	}

	public static void SetTeacherExcitementRating(int aRating)
	{
		GameAnalytics.NewDesignEvent(TEACHER_EXCITEMENT_RATING, aRating);
	}

	public static void SetTeacherTeachingRating(int aRating)
	{
		GameAnalytics.NewDesignEvent(TEACHER_TEACHING_RATING, aRating);
	}

	public static void ActivityStart(int gameID, int unitID)
	{
		// Names are built the same way as in ActivityComplete, so start and complete events carry
		// matching name parts.
		GameAnalytics.NewProgressionEvent(GAProgressionStatus.Start, ACTIVITY_GAMEID + gameID.ToString(), ACTIVITY_UNITID + unitID.ToString());
	}

	public static void ActivityComplete(int gameID, int stars, int unitID)
	{
		// Also records the raw ids as design event values, then passes stars as the progression
		// score.
		GameAnalytics.NewDesignEvent(ACTIVITY_GAMEID, gameID);
		GameAnalytics.NewDesignEvent(ACTIVITY_UNITID, unitID);
		GameAnalytics.NewProgressionEvent(GAProgressionStatus.Complete, ACTIVITY_GAMEID + gameID.ToString(), ACTIVITY_UNITID + unitID.ToString(), stars);
	}

	public static void BossAttempt(int bossNumber)
	{
		// The first name part joins the difficulty key with GlobalValues.maxGameLevel, read at
		// call time, and the second joins the boss key with the boss number.
		GameAnalytics.NewProgressionEvent(GAProgressionStatus.Start, DIFFICULTY + GlobalValues.maxGameLevel, BOSS + bossNumber);
	}

	public static void BossVictory(int bossNumber)
	{
		GameAnalytics.NewProgressionEvent(GAProgressionStatus.Complete, DIFFICULTY + GlobalValues.maxGameLevel, BOSS + bossNumber);
	}

	public static void SetTimeSpent (float timeSpent)
	{
	}
}
