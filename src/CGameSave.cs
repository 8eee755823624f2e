/*
 * Keeps the player's best stars and score for each game in a nested dictionary, keyed by unit and
 * then by game, as a lazily loaded shared instance saved through CSaveLoad. The score queries
 * create zero entries for missing keys before reading, so they never fail on a fresh save. The
 * queries and SyncScore write through SetGameStars, which only ever raises stored values.
 * SyncScore pushes every local entry to the server, then pulls the server's stats and merges them
 * the same way before saving.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;
using UnityEngine.Networking;

[System.Serializable]
public class CGameSave
{
    [System.Serializable]
    public class GameData
    {
        public int stars;
        public int score;

        public GameData()
        {
            stars = 0;
            score = 0;
        }
    }

    private const string FILENAME = "game";

    /// <summary>
    /// Shared instance, reached through Inst, which loads it on first access; Save writes whatever
    /// this currently holds.
    /// </summary>
    private static CGameSave _inst;

    private const string ID = "id";
    private const string PROFILE = "profile";
    private const string UNIT = "unit";
    private const string GAME = "game";
    private const string TIME_SPENT = "time_spent";
    private const string SCORE = "score";
    private const string STARS = "stars";

    public Dictionary<int, Dictionary<int, GameData>> games;
    public TTData ttData;

    public CGameSave()
    {
        ttData = new TTData();
    }

    public static CGameSave Inst
    {
        get
        {
            if (_inst == null)
            {
                Load();
            }
            return _inst;
        }
    }

    public static void Load()
    {
        _inst = new CGameSave();
        CSaveLoad.Load<CGameSave>(ref _inst, FILENAME);

        // ttData is checked again after loading in case the loaded data left it null.
        if (_inst.ttData == null)
        {
            _inst.ttData = new TTData();
        }
    }

    public static void Save()
    {
        CSaveLoad.Save(_inst, FILENAME);
    }

    public static void Reset()
    {
        // Throws away all progress in memory and overwrites the saved file with an empty instance.
        _inst = new CGameSave();
        Save();
    }

    public int TotalScore()
    {
        if (games == null)
        {
            // Creates unit 0, game 0 with zero stars so that games is non-null; the sum then
            // counts that entry as 0.
            SetGameStars(0, 0, 0, 0);
        }

        return games.Values.Sum(unit => unit.Values.Sum(g => g.stars));
    }

    public int UnitScore(int unit)
    {
        if (games == null || !games.ContainsKey(unit))
        {
            // Both score queries add a zero entry as a side effect, so asking about an unplayed
            // game grows the dictionary.
            SetGameStars(unit, 0, 0, 0);
        }
        return games[unit].Values.Sum(g => g.stars);
    }

    public int GameScore(int unit, int game)
    {
        if (games == null || !games.ContainsKey(unit) || !games[unit].ContainsKey(game))
        {
            SetGameStars(unit, game, 0, 0);
        }
        return games[unit][game].stars;
    }

    public void SetGameStars(int unit, int game, int stars, int score)
    {
        if (games == null)
        {
            games = new Dictionary<int, Dictionary<int, GameData>>();
        }
        if (!games.ContainsKey(unit))
        {
            games[unit] = new Dictionary<int, GameData>();
        }

        Dictionary<int, GameData> dicGame = games[unit];
        if (!dicGame.ContainsKey(game))
        {
            dicGame[game] = new GameData();
        }

        GameData gameData = dicGame[game];

        // Stars and score each keep their own maximum: stored 2 stars and 50 points, then a call
        // with 3 and 40, leaves 3 stars and 50 points.
        if (stars > gameData.stars) gameData.stars = stars;
        if (score > gameData.score) gameData.score = score;
    }

    public bool PlayedGames(int aNumOfGames)
    {
        if (Inst.games == null)
        {
            // With no games recorded, only a target of zero or less succeeds.
            return aNumOfGames <= 0;
        }

        // Counts games with at least one star on the shared instance and returns as soon as the
        // count reaches aNumOfGames.
        int tPlayedGames = 0;
        foreach (KeyValuePair<int, Dictionary<int, GameData>> unit in Inst.games)
        {
            foreach (KeyValuePair<int, GameData> game in unit.Value)
            {
                if (game.Value.stars > 0)
                {
                    tPlayedGames += 1;
                    if (tPlayedGames >= aNumOfGames)
                    {
                        return true;
                    }
                }
            }
        }
        // Reached when the count falls short, or when the target is zero or less and no game has
        // stars.
        return tPlayedGames >= aNumOfGames;
    }

    public static void UploadGameScore(int unit, int game, int stars, int score)
    {
        // time_spent is always sent as 0, and the profile id comes from the logged-in user.
        Dictionary<string, string> data = new Dictionary<string, string>
        {
            { PROFILE, CConnection.UserProfile.id.ToString() },
            { UNIT, unit.ToString() },
            { GAME, game.ToString() },
            { STARS, stars.ToString() },
            { SCORE, score.ToString() },
            { TIME_SPENT, "0" }
        };

        SaveData.UploadDataRec(CConnection.UpdateScoreUrl(CConnection.UserProfile.id), data);
    }

    public void SyncScore()
    {
        //sync local score to cloud
        if (games != null)
        {
            foreach (KeyValuePair<int, Dictionary<int, GameData>> unit in games)
            {
                foreach (KeyValuePair<int, GameData> game in unit.Value)
                {
                    // Every local entry is uploaded, including entries with zero stars.
                    UploadGameScore(unit.Key, game.Key, game.Value.stars, game.Value.score);
                }
            }
        }

        //sync cloud to local score
        CConnection.Inst.Get(CConnection.GameStatsUrl(CConnection.UserProfile.id), aRequest =>
        {
            // On a failed request the local data is left unchanged and nothing is saved.
            if (aRequest.isHttpError || aRequest.isNetworkError)
            {
                return;
            }

            JSONNode tData = JSON.Parse(aRequest.downloadHandler.text);
            if (tData.IsArray)
            {
                foreach (JSONNode data in tData.AsArray)
                {
                    JSONNode unit = data[UNIT];
                    JSONNode game = data[GAME];
                    // Entries without a numeric unit and game are skipped. Missing or non-numeric
                    // stars and score count as 0, which the max merge cannot use to lower local
                    // values.
                    if (unit != null && unit.IsNumber
                    && game != null && game.IsNumber)
                    {
                        JSONNode stars = data[STARS];
                        int tStars = (stars != null && stars.IsNumber) ? stars.AsInt : 0;

                        JSONNode score = data[SCORE];
                        int tScore = (score != null && score.IsNumber) ? score.AsInt : 0;
                        SetGameStars(unit.AsInt, game.AsInt, tStars, tScore);
                    }
                }

                // Saves only when the response is an array, after all of its entries have been
                // merged.
                Save();
            }
        });
    }
}
