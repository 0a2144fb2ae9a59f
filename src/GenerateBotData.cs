/*
 * Builds the computer-controlled jumpers for a competition and rolls their distances and scores.
 * The constructor loads names and head skins from the "names" resource, hill zones from
 * "Hills/hills", judge ranges from "Judges" and difficulty multipliers from "difficultyLevel", and
 * every later call relies on that state. generateNewBotsData gives each bot a distance zone and a
 * judge range, cycling through the names and avatars. getNextScoreForBot then draws a distance
 * inside the bot's zone, adds hill and judge points, scales the total by the zone the player's
 * jump landed in and turns the scaled total back into a distance; the tournament variant skips the
 * scaling.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/*
* Wyznaczanie losowej długości skoku oraz punktacji zawodnika w czystej formie.
*/
public class GenerateBotData {

    /// <summary>
    /// Filled in INI key order; nextNameId is a round-robin cursor into it.
    /// </summary>
    private List<string> names = new List<string>();
    private int nextNameId = 0;

    /// <summary>
    /// Each entry ends in "_&lt;number&gt;_&lt;gender&gt;", which generateNewBotsData and
    /// FindBotSkinDifferentFromPlayerSkin parse by splitting on '_'.
    /// </summary>
    private List<string> avatars = new List<string>();
    private int nextAvatarId = 0;

    private int skinId = 1;

    /// <summary>
    /// Section name inside "Hills/hills", while hillId is the key passed to the records manager.
    /// </summary>
    private string jumpHillSection;
    private string hillId;
    /// <summary>
    /// hillSize and kPoint are read in getZonesData and passed to CalculateKPoints for every
    /// distance.
    /// </summary>
    private int hillSize;
    private int kPoint;
    private RecordsManagerNew recordsManager;

    /// <summary>
    /// Holds six contiguous entries, indexes 0 to 5, and each start equals the previous end; the
    /// same index selects the judge range and the bot count.
    /// </summary>
    private List<ZoneInfo> zones = new List<ZoneInfo>(); // Ustalone strefy dla oceny w danym skoczni
    private List<JudgesInfo> judges = new List<JudgesInfo>(); // Ustalone zakresy dla sędziów.

    /// <summary>
    /// Holds a global multiplier and per-zone multipliers for indexes 1 to 5; any value missing
    /// from the INI keeps the object's own default.
    /// </summary>
    private DifficultLevelInfo difficultLevelInfo = new DifficultLevelInfo();

    public GenerateBotData(string hillId, string jumpHillSection, bool nextDifficultyLevel) {
        this.jumpHillSection = jumpHillSection;
        this.hillId = hillId;
        // Must be set before getZonesData, which reads this hill's local record from it.
        this.recordsManager = Singleton<RecordsManagerNew>.instance;

        loadNames();
        loadAvatars();
        getZonesData();
        getJudgesData();

        getDifficultyLevel(nextDifficultyLevel);
    }

    /// <summary>
    /// Reads section "level_&lt;characterLevel&gt;": its "global" key sets the global multiplier,
    /// and "difficulty_&lt;id&gt;" names a difficulty whose own section supplies zone_1 to zone_5.
    /// When nextDifficultyLevel is true, the stored id then advances, or wraps to 0 if the next key
    /// is missing. For example, with difficulty_0 to difficulty_2 present and id 2, the saved id
    /// becomes 0.
    /// </summary>
    private void getDifficultyLevel(bool nextDifficultyLevel) {

        UserPreferences userPreferences = GameObject.FindObjectOfType<UserPreferences>();

        int difficultyLevelId = userPreferences.playerData.jumperData.difficultyLevel;
        string characterLevel = "level_" + userPreferences.playerData.jumperData.characterLevel;

        INIParser iniparser = new INIParser();
        TextAsset data_1 = Resources.Load("difficultyLevel") as TextAsset;
        iniparser.Open(data_1);

        if (iniparser.IsSectionExists(characterLevel)) {
            string keyGlobal = "global";
            if (iniparser.IsKeyExists(characterLevel, keyGlobal)) {
                difficultLevelInfo.global = float.Parse(iniparser.ReadValue(characterLevel, keyGlobal, "1.0"), CultureInfo.InvariantCulture);
            }

            string key = "difficulty_" + difficultyLevelId;
            if (iniparser.IsKeyExists(characterLevel, key)) {
                int difficulty = int.Parse(iniparser.ReadValue(characterLevel, key, "0"));

                // A number outside the four handled values leaves chosenDifficulty empty.
                DifficultyLevel e = (DifficultyLevel) difficulty;
                string chosenDifficulty = string.Empty;

                switch (e) {
                    case DifficultyLevel.VERY_EASY:
                        chosenDifficulty = "very_easy";
                        break;
                    case DifficultyLevel.EASY:
                        chosenDifficulty = "easy";
                        break;
                    case DifficultyLevel.NORMAL:
                        chosenDifficulty = "normal";
                        break;
                    case DifficultyLevel.HARD:
                        chosenDifficulty = "hard";
                        break;
                }

                Debug.Log("DifficultyLevel: " + chosenDifficulty + " id=" + difficultyLevelId);

                for (int i = 1; i < 6; i++) {
                    string keyZone = "zone_" + i;
                    float valueZone = float.Parse(iniparser.ReadValue(chosenDifficulty, keyZone, "1.0"), CultureInfo.InvariantCulture);
                    difficultLevelInfo.zones[i] = valueZone;
                }
            }

            // This runs after the current level has been read, so this generator uses the current
            // difficulty and only later instances see the new id.
            if (nextDifficultyLevel) {
                if (iniparser.IsKeyExists(characterLevel, "difficulty_" + (difficultyLevelId + 1))) {
                    userPreferences.playerData.jumperData.difficultyLevel++;
                }
                else {
                    userPreferences.playerData.jumperData.difficultyLevel = 0;
                }

                userPreferences.Save(false);
            }
        }

        iniparser.Close();
    }

    /// <summary>
    /// Reads name_0, name_1 and so on until the first missing key. With keys name_0, name_1 and
    /// name_3, only two names load; a missing section loads none.
    /// </summary>
    private void loadNames() {
        INIParser iniparser = new INIParser();
        TextAsset data_1 = Resources.Load("names") as TextAsset;
        iniparser.Open(data_1);

        int nextId = 0;
        string section = "names";
        while (true) {
            if (iniparser.IsSectionExists(section)) {
                string key = "name_" + nextId;
                if (iniparser.IsKeyExists(section, key)) {
                    names.Add(iniparser.ReadValue(section, key, string.Empty));
                    nextId++;
                    continue;
                }
                else {
                    break;
                }
            }
            else {
                break;
            }
        }

        iniparser.Close();
    }

    /// <summary>
    /// Uses the same scheme on section "heads" of the same "names" resource, reading head_0 onward
    /// until a key is missing.
    /// </summary>
    private void loadAvatars() {
        INIParser iniparser = new INIParser();
        TextAsset data_1 = Resources.Load("names") as TextAsset;
        iniparser.Open(data_1);

        int nextId = 0;
        string section = "heads";
        while (true) {
            if (iniparser.IsSectionExists(section)) {
                string key = "head_" + nextId;
                if (iniparser.IsKeyExists(section, key)) {
                    avatars.Add(iniparser.ReadValue(section, key, string.Empty));
                    nextId++;
                    continue;
                }
                else {
                    break;
                }
            }
            else {
                break;
            }
        }

        iniparser.Close();
    }

    private void shuffleNames() {

        int n = names.Count;

        for (int i = 0; i < n - 1; ++i) {

            int randomIndex = UnityEngine.Random.Range(i, n);

            string temp = names[i];
            names[i] = names[randomIndex];
            names[randomIndex] = temp;
        }
    }

    /// <summary>
    /// Round robin: once the cursor passes the end it restarts at 0, so with three names the fourth
    /// bot reuses the first. The list must not be empty.
    /// </summary>
    private string getNextName() {
        if (nextNameId >= names.Count) {
            nextNameId = 0;
        }

        string nextName = names[nextNameId];
        nextNameId++;

        return nextName;
    }

    /// <summary>
    /// Round robin over avatars, like getNextName; FindBotSkinDifferentFromPlayerSkin also advances
    /// this cursor for each avatar it rejects.
    /// </summary>
    private string getNextAvatar() {
        if (nextAvatarId >= avatars.Count) {
            nextAvatarId = 0;
        }

        string avatarToReturn = avatars[nextAvatarId];
        nextAvatarId++;

        return avatarToReturn;
    }

    private void getZonesData() {
        // Ustalone 6 stref dla poszczególnych strefy
        INIParser iniparser = new INIParser();
        TextAsset data_1 = Resources.Load("Hills/hills") as TextAsset;
        iniparser.Open(data_1);

        // zone1 to zone4 are distance boundaries; zone5 serves only as the offset in zone6end.
        float zone1 = float.Parse(iniparser.ReadValue(jumpHillSection, "zone1", "0.0"), CultureInfo.InvariantCulture);
        float zone2 = float.Parse(iniparser.ReadValue(jumpHillSection, "zone2", "0.0"), CultureInfo.InvariantCulture);
        float zone3 = float.Parse(iniparser.ReadValue(jumpHillSection, "zone3", "0.0"), CultureInfo.InvariantCulture);
        float zone4 = float.Parse(iniparser.ReadValue(jumpHillSection, "zone4", "0.0"), CultureInfo.InvariantCulture);
        float zone5 = float.Parse(iniparser.ReadValue(jumpHillSection, "zone5", "0.0"), CultureInfo.InvariantCulture);

        RecordNew record = recordsManager.getRecord(hillId);

        float worldRecord = float.Parse(iniparser.ReadValue(jumpHillSection, "worldRecord", "0"), CultureInfo.InvariantCulture);
        // The hill record is the larger of the INI world record and the stored local record.
        float recordOnSkiJump = Mathf.Max(worldRecord, record.localRecord);

        hillSize = int.Parse(iniparser.ReadValue(jumpHillSection, "hillSize", "0"));
        kPoint = int.Parse(iniparser.ReadValue(jumpHillSection, "constructionPoint", "0"));

        iniparser.Close();

        // Example: with hillSize 140 and zone5 10, a record of 145 gives max(145, 150) - 10 = 140,
        // and a record of 160 gives 150. Zone 4 therefore ends no earlier than hillSize.
        float zone6end = Mathf.Max(recordOnSkiJump, hillSize + zone5) - zone5;

        zones.Add(new ZoneInfo(0, zone1));
        zones.Add(new ZoneInfo(zone1, zone2));
        zones.Add(new ZoneInfo(zone2, zone3));
        zones.Add(new ZoneInfo(zone3, zone4));
        zones.Add(new ZoneInfo(zone4, zone6end));
        zones.Add(new ZoneInfo(zone6end, float.MaxValue));
    }

    /// <summary>
    /// Builds seven entries: (0, 0) at index 0, sections zone_1 to zone_5 at indexes 1 to 5, and
    /// (0, 0) at index 6. Bots in zone 0 therefore get no judge points.
    /// </summary>
    private void getJudgesData() {
        // Ustalone 6 stref dla punktacji poszczególnych sędziów
        INIParser iniparser = new INIParser();
        TextAsset data_1 = Resources.Load("Judges") as TextAsset;
        iniparser.Open(data_1);

        judges.Add(new JudgesInfo(0, 0));

        for (int i = 1; i < 6; i++) {
            string zone = "zone_" + i;
            float min = float.Parse(iniparser.ReadValue(zone, "min", "0.0"), CultureInfo.InvariantCulture);
            float max = float.Parse(iniparser.ReadValue(zone, "max", "0.0"), CultureInfo.InvariantCulture);

            judges.Add(new JudgesInfo(min, max));
        }

        judges.Add(new JudgesInfo(0, 0));

        iniparser.Close();
    }

    public List<BotScore> generateNewBotsData() {

        // Indexed by zone and must have as many entries as zones; the counts add up to 74 bots.
        int[] numberOfBots = {0, 19, 20, 20, 15, 0}; // 6 stref

        List<BotScore> bots = new List<BotScore>();

        int botId = -1; // losowe skoki sa oddawane przez id -1 -> .. -ilość botów

        // The loop runs from zone 5 down to zone 0, so the list opens with the 15 zone-4 bots and
        // ends with the 19 zone-1 bots; zones 0 and 5 get none.
        for (int zoneId = zones.Count - 1; zoneId >= 0; zoneId--) { // zapełanienie stref od tyłu tak, aby wygenerować najlepsze skoki na końcu

            for (int j = 0; j < numberOfBots[zoneId]; j++) {

                string botName = getNextName();

                string botSkin = FindBotSkinDifferentFromPlayerSkin();

                // For a skin such as "x_7_male", id is 7 and the gender is male; any last token
                // other than "male" means female.
                string[] tokens = botSkin.Split('_');
                int id = int.Parse(tokens[tokens.Length - 2]);

                BotScore bot = new BotScore(botId, botName, botSkin, zones[zoneId], judges[zoneId]);

                if (tokens[tokens.Length - 1] == "male") {
                    bot.gender = Globals.GENDER.MALE;
                } else {
                    bot.gender = Globals.GENDER.FEMALE;
                }

                // One parsed number selects the helmet, skis and suit together.
                bot.helmetID = id;
                bot.skisID = id;
                bot.suitID = id;

                bots.Add(bot);
                // Ids count down, so 74 bots get -1 to -74.
                botId--;
            }
        }

        return bots;
    }

    /// <summary>
    /// Takes avatars in turn until one's number differs from the player's head, torso and foot ids,
    /// so at least one avatar must satisfy that. Each rejected avatar still uses up a cursor step.
    /// </summary>
    private string FindBotSkinDifferentFromPlayerSkin() {
        UserPreferences userPreferences = GameObject.FindObjectOfType<UserPreferences>();

        string tempBotSkinPath = getNextAvatar();
        string[] tempTokens = tempBotSkinPath.Split('_');

        int tempBotId = int.Parse(tempTokens[tempTokens.Length - 2]);

        while (true) {
            if (userPreferences.playerData.jumperData.head != tempBotId &&
                userPreferences.playerData.jumperData.torso != tempBotId &&
                userPreferences.playerData.jumperData.foot != tempBotId) {
                return tempBotSkinPath;
            }
            else {
                tempBotSkinPath = getNextAvatar();
                tempTokens = tempBotSkinPath.Split('_');

                tempBotId = int.Parse(tempTokens[tempTokens.Length - 2]);
            }
        }
    }

    /// <summary>
    /// Example: a drawn distance of 120 with K 60 and S 50 gives 110 points. A 0.9 multiplier makes
    /// M 99, and the distance becomes 120 * 99 / 110 = 108, so the distance shrinks in proportion
    /// to the points. K is then recomputed from the new distance and added to the unscaled S.
    /// </summary>
    public void getNextScoreForBot(BotScore bot, float playerJumpLength, RoundType roundType) {
        float results = UnityEngine.Random.Range(bot.zone.start, bot.zone.end);

        float K = getJumpPoints(results);
        float S = getJudgesPoints(bot);
        float M = K + S;

        M = modifyPoints(M, playerJumpLength);

        results = M * results / (K + S); // jesli nizszy niz normalnie to nizsza odleglosc
        // Random.Range with int arguments returns 0 to 19, so the replacement distance is a whole
        // number from 30 to 49.
        if (results <= 30)
            results = 30 + UnityEngine.Random.Range(0, 20);
        K = getJumpPoints(results);
        M = K + S;

        results = (float) Math.Round(results, 1);
        M = (float) Math.Round(M, 1);

        if(M <= 0f) { // brak śmiesznych 0.0 pkt w ogonku
            M = 0f;
        }

        // ELIMINATIONS and SERIES1 overwrite the score, and SERIES2 adds to the first-series
        // score. Any other round type leaves the bot unchanged.
        switch (roundType) {
            case RoundType.ELIMINATIONS:
                bot.dist1 = results;
                bot.score = M;
                break;
            case RoundType.SERIES1:
                bot.dist1 = results;
                bot.score = M;
                break;
            case RoundType.SERIES2:
                bot.dist2 = results;
                bot.score += M;
                break;
        }
    }


    /// <summary>
    /// Same draw as getNextScoreForBot, but the distance and points are used as drawn, with no
    /// difficulty scaling and no 30 m floor.
    /// </summary>
    public void getNextScoreForBotTournament(BotScore bot, RoundType roundType) {
        float results = UnityEngine.Random.Range(bot.zone.start, bot.zone.end);

        float K = getJumpPoints(results);
        float S = getJudgesPoints(bot);
        float M = K + S;

        results = (float) Math.Round(results, 1);
        M = (float) Math.Round(M, 1);

        if(M <= 0f) { // brak śmiesznych 0.0 pkt w ogonku
            M = 0f;
        }

        switch (roundType) {
            case RoundType.ELIMINATIONS:
                bot.dist1 = results;
                bot.score = M;
                break;
            case RoundType.SERIES1:
                bot.dist1 = results;
                bot.score = M;
                break;
            case RoundType.SERIES2:
                bot.dist2 = results;
                bot.score += M;
                break;
        }
    }

    /// <summary>
    /// Finds the zone holding the player's distance, start inclusive and end exclusive, then
    /// multiplies by that zone's factor and the global factor. Example: a jump of 125 in zone 3
    /// with zone factor 1.1 and global 0.9 scales points by 0.99.
    /// </summary>
    private float modifyPoints(float orginal_points, float playerJumpLength) {
        int id = -1;

        for (int i = 0; i < zones.Count; i++) {
            if (playerJumpLength >= zones[i].start && playerJumpLength < zones[i].end) {
                id = i;
                break;
            }
        }

        orginal_points = orginal_points * difficultLevelInfo.zones[id] * difficultLevelInfo.global;

        return orginal_points;
    }

    private float getJumpPoints(float botJumpLength) {
        return CalculateKPoints.getKPoints(hillSize, kPoint, botJumpLength);
    }

    /// <summary>
    /// Three judge marks are each drawn from the bot's range, rounded to the nearest half and
    /// clamped to 0 to 20, so the sum is 0 to 60. Example: 17.25 doubles to 34.5, rounds away from
    /// zero to 35 and halves to 17.5.
    /// </summary>
    private float getJudgesPoints(BotScore bot) {
        float judges = 0;

        for (int i = 0; i < 3; i++) {
            float tmpJudge = UnityEngine.Random.Range(bot.judges.min, bot.judges.max);

            // zaokrąglanie na pół
            tmpJudge = (float) Math.Round(tmpJudge * 2, MidpointRounding.AwayFromZero) / 2f;

            if (tmpJudge <= 0) {
                tmpJudge = 0;
            }
            if (tmpJudge >= 20) {
                tmpJudge = 20;
            }

            judges += tmpJudge;
        }

        return judges;
    }
}
