/*
 * Holds the state of one ski-jumping session (hill data, round type, per-round player scores and
 * cross-hill totals) and moves it through the rounds. The constructor loads the first hill and
 * adds the human players; generateBotData then appends bots for single-player and tournament
 * games. Each jump goes through setHumanScore, then generateJumpForBots, getScore and
 * deletePlayersFromList. setNextRound advances the round and, after the last series of a hill that
 * is not the final one, folds round positions into globalScore and raises a one-shot flag that
 * getNextMapFlag reads before nextMap is called. Positions are rewritten in place by
 * sortPlayersByScore, so the methods that read position need a recent sort.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

[System.Serializable]
public class GameInfo {

    //VARIABLES REFERS TO HILL DATA (client or city)
    /// <summary>
    /// Hill prefab name (was based on tag)
    /// </summary>
    public string hillPrefab = string.Empty;

    /// <summary>
    /// scale of hill line 
    /// </summary>
    public float lineScale = 1f;

    //VARIABLES FROM MENUS
    /// <summary>
    /// Game type represent what GUI was used to get selection
    /// </summary>
    public GameType gameType;

    /// <summary>
    /// Round type indicate which jump in the qualification round is
    /// </summary>
    public RoundType roundType;

    /// <summary>
    /// Tag of the choosen hill
    /// </summary>
    public string hillSectionTag;

    /// <summary>
    /// Id
    /// </summary>
    public string hillId;

    /// <summary>
    /// Hill size given in menu 
    /// </summary>
    public int hillSize;

    /// <summary>
    /// Construction Point aka K-point
    /// </summary>
    public int kPoint;

    /// <summary>
    /// Is boss game flag info
    /// </summary>
    public bool isBossGame;

    /// <summary>
    /// Localized name of town
    /// </summary>
    public string hillName;

    //GENERATATED NAMES AND DATA
    /// <summary>
    /// List with names
    /// </summary>
    protected List<PlayerScore> playersData = new List<PlayerScore>();

    /// <summary>
    /// Set only by generateBotData; generateJumpForBots dereferences it, so bots must be generated
    /// before any bot jump.
    /// </summary>
    private GenerateBotData botDataGenerator;

    /// <summary>
    /// Indexed by player number in addHumanPlayers and by unique_id in setSkin, so with a male
    /// first player it bounds a game to 10 human players.
    /// </summary>
    public int[] maleSkins = { 1, 19, 3, 5, 7, 1, 19, 3, 5, 7 };

    /// <summary>
    /// Same role as maleSkins for a female first player, bounding the game to 8 humans.
    /// </summary>
    public int[] femaleSkins = { 2, 4, 6, 8, 2, 4, 6, 8 };


    //HOT SEAT
    public int turnHumanId = 0;

    /// <summary>
    /// Number of humans taking turns; setHumanScore wraps turnHumanId back to 0 when it reaches
    /// this count.
    /// </summary>
    private int countHumansPlayers;


    /// <summary>
    /// Values per boss/hill round
    /// </summary>
    public List<PlayerScore> globalScore = new List<PlayerScore>();

    /// <summary>
    /// Jump order as a list of human unique_ids; turnHumanId indexes into it, not into playersData.
    /// </summary>
    public List<int> humanPlayersOrder = new List<int>();


    protected Globals globals;
    protected RecordsManagerNew recordsManager;
    protected UserPreferences userPreferences;

    protected List<string> humanPlayerNames;

    //HILLS SELECTION
    public List<string> hillsId;

    /// <summary>
    /// Zero-based index into hillsId of the hill being played.
    /// </summary>
    public int currentHill;

    /// <summary>
    /// Raised by setNextRound when play moves to another hill and cleared by getNextMapFlag.
    /// </summary>
    private bool nextMapFlag = false;

    private Tournaments tournaments;

    protected GameInfo()
    {

    }

    /// <summary>
    /// Order matters: scene objects are looked up before the tournament branch reads currentHill
    /// from them, and currentHill is set before loadHillData indexes hillsId with it.
    /// </summary>
    public GameInfo(GameType gameType, List<string> hillsId, List<string> humanPlayerNames, bool isBossGame = false, int tournamentID = 0)
    {
        tourID = tournamentID;
        this.gameType = gameType;
        switch (gameType) {
            case GameType.SINGLEPLAYER:
                roundType = RoundType.ELIMINATIONS;
                break;
            case GameType.HOTSEAT:
                roundType = RoundType.SERIES1;
                break;

            case GameType.TOURNAMENT:
                roundType = RoundType.ELIMINATIONS;
                break;
        }
        
        this.hillsId = hillsId;

        this.isBossGame = isBossGame;
        globals = GameObject.FindObjectOfType<Globals>();
        userPreferences = GameObject.FindObjectOfType<UserPreferences>();
        tournaments = GameObject.FindObjectOfType<Tournaments>();
        recordsManager = Singleton<RecordsManagerNew>.instance;

        // A tournament resumes at the hill index stored in its tournaments data; other game types
        // start at the first hill.
        if (gameType == GameType.TOURNAMENT)
        {
            INIParser ini = new INIParser();
            TextAsset textAsset = Resources.Load("Tournaments/tournaments") as TextAsset;
            ini.Open(textAsset);
            currentHill = tournaments.tournamentsData.tournaments[tournamentID].currentHill;
            ini.Close();
        }
        else
        {
            currentHill = 0;
        }

        loadHillData();

        this.humanPlayerNames = humanPlayerNames;
        addHumanPlayers();

    }

    /// <summary>
    /// In hotseat, player 0 wears their own outfit, and every other human gets the skin id assigned
    /// to their unique_id, so the look matches the avatar built in addHumanPlayers.
    /// </summary>
    public void setSkin()
    {
        SpineAttachmentController spineController = GameObject.FindObjectOfType<SpineAttachmentController>();
        JumperSkisController jumperSkisController = GameObject.FindObjectOfType<JumperSkisController>();

        switch (gameType) {

            case GameType.HOTSEAT:
                int skinID = -1;
                if (getHumanData().unique_id == 0) {
                    spineController.SetCurrentPlayerSkin();
                    jumperSkisController.SetSkisId(true, 1);
                }
                else {
                    if (userPreferences.playerData.playerGender == Globals.GENDER.MALE) {
                        skinID = maleSkins[humanPlayersOrder[turnHumanId]];

                    }
                    else {
                        skinID = femaleSkins[humanPlayersOrder[turnHumanId]];

                    }
                    spineController.SetSkinSet(skinID);
                    jumperSkisController.SetSkisId(false, skinID);

                }

                break;

            default:
                spineController.SetCurrentPlayerSkin();
                break;
        }
    }

    /// <summary>
    /// Fills every hill field from the entry at currentHill; hillId must parse as an int, or
    /// int.Parse throws.
    /// </summary>
    protected void loadHillData()
    {
        hillId = hillsId[currentHill];
        hillSectionTag = "skocznia_" + hillId;

        HillsManager hillsManager = new HillsManager();
        var hill = hillsManager.GetHill(int.Parse(hillId));

        hillPrefab = hill.prefab;
        hillSize = hill.hillSize;
        kPoint = hill.constructionPoint;
        hillName = hill.name;
        lineScale = hill.lineScale;
    }


    /// <summary>
    /// used for one round
    /// </summary>
    protected void addHumanPlayers()
    {

        humanPlayersOrder.Clear();
        for (int i = 0; i < humanPlayerNames.Count; i++)
        {
            string name1 = string.Empty;

            int skis = 0;
            int helmet = 0;
            int suit = 0;


            Globals.GENDER gender = Globals.GENDER.MALE;
            if (i == 0)
            {
                if (userPreferences.playerData.playerGender == Globals.GENDER.MALE)
                {
                    name1 = "shop_helmet_" + userPreferences.playerData.jumperData.head.ToString() + "_male";
                    skis = userPreferences.playerData.jumperData.foot;
                    helmet = userPreferences.playerData.jumperData.head;
                    suit = userPreferences.playerData.jumperData.torso;
                }
                else
                {
                    name1 = "shop_helmet_" + userPreferences.playerData.jumperData.head.ToString() + "_female";
                    skis = userPreferences.playerData.jumperData.foot;
                    helmet = userPreferences.playerData.jumperData.head;
                    suit = userPreferences.playerData.jumperData.torso;
                    gender = Globals.GENDER.FEMALE;
                }
            }
            else
            {
                if (userPreferences.playerData.playerGender == Globals.GENDER.MALE)
                {
                    name1 = "shop_helmet_" + maleSkins[i] + "_male";
                    skis = maleSkins[i];
                    helmet = maleSkins[i];
                    suit = maleSkins[i];

                }
                else
                {
                    name1 = "shop_helmet_" + femaleSkins[i] + "_female";
                    skis = femaleSkins[i];
                    helmet = femaleSkins[i];
                    suit = femaleSkins[i];
                    gender = Globals.GENDER.FEMALE;
                }


            }

            // The gender passed to the constructor is overwritten a few lines below with the
            // gender chosen above.
            PlayerScore temp = new PlayerScore(humanPlayerNames[i], name1, 0, 0, 0, 0, 0, 0, 0, Globals.GENDER.MALE);
            temp.unique_id = i;
            temp.skisID = skis;
            temp.suitID = suit;
            temp.helmetID = helmet;
            temp.gender = gender;
            this.playersData.Add(temp);
            humanPlayersOrder.Add(i);
        }

        turnHumanId = 0;
        countHumansPlayers = humanPlayerNames.Count;
    }

    /// <summary>
    /// Returns to the starting hill and first round and empties round, unqualified and global lists
    /// before re-adding the humans. Bots are not recreated, so generateBotData has to run again.
    /// </summary>
    public virtual void resetGame()
    {
        if (gameType == GameType.TOURNAMENT)
        {
            INIParser ini = new INIParser();
            TextAsset textAsset = Resources.Load("Tournaments/tournaments") as TextAsset;
            ini.Open(textAsset);
            currentHill = tournaments.tournamentsData.tournaments[tourID].currentHill;
            ini.Close();
        }
        else
        {
            currentHill = 0;
        }

        loadHillData();

        switch (gameType) {
            case GameType.SINGLEPLAYER:
                roundType = RoundType.ELIMINATIONS;
                break;
            case GameType.HOTSEAT:
                roundType = RoundType.SERIES1;
                break;

            case GameType.TOURNAMENT:
                roundType = RoundType.ELIMINATIONS;
                break;
        }


        playersData.Clear();
        unqualified.Clear();
        globalScore.Clear();
        addHumanPlayers();
    }

    /// <summary>
    /// Only single-player and tournament games get bots. Entries with a non-negative unique_id (the
    /// humans numbered by addHumanPlayers) are kept and the bots from a fresh generator are
    /// appended, so calling it again replaces the bots rather than adding more.
    /// </summary>
    public void generateBotData()
    {
        bool normalTourn = true;

        if (gameType == GameType.TOURNAMENT)
        {
            normalTourn = false;
        }
        switch (gameType) {
            case GameType.SINGLEPLAYER:
            case GameType.TOURNAMENT:
                List<PlayerScore> temp = new List<PlayerScore>();
                for (int i = 0; i < playersData.Count; i++) {
                    if (playersData[i].unique_id >= 0) {
                        temp.Add(playersData[i]);
                    }
                }
                playersData = temp;
                botDataGenerator = new GenerateBotData(hillId,hillSectionTag, normalTourn);
                List<BotScore> bots = botDataGenerator.generateNewBotsData();
                for (int i = 0; i < bots.Count; i++) {
                    playersData.Add(bots[i]);
                }
                break;
        }
    }

    /// <summary>
    /// Set score of human jump
    /// </summary>
    public bool setHumanScore(float playerJumpLength, float playerScore) {

        Debug.Log("Last Jump Distance: " + playerJumpLength);

        for (int i = 0; i < playersData.Count; i++) {
            if (!(playersData[i] is BotScore) && playersData[i].unique_id == humanPlayersOrder[turnHumanId]) {

                switch (roundType) {
                    case RoundType.ELIMINATIONS:
                        playersData[i].dist1 = playerJumpLength;
                        playersData[i].score = playerScore;
                        break;
                    case RoundType.SERIES1:
                        playersData[i].dist1 = playerJumpLength;
                        playersData[i].score = playerScore;
                        break;
                    case RoundType.SERIES2:
                        playersData[i].dist2 = playerJumpLength;
                        playersData[i].score = playerScore;
                        break;
                }

                // Called before reading the best score so that the record marker placed on the
                // hill already includes this jump.
                this.SaveUserRecord(playerJumpLength);

                GameController gameController_ = GameObject.FindObjectOfType<GameController>();

                if (gameController_ != null)
                {
                    float record_ = recordsManager.getBestScore(hillId);

                    gameController_.recordDistance = record_;

                    gameController_.CreateRecordPointAndSetOnPosition();
                }
            }
            // Runs on every loop pass, so the stored values are this jump's even when no player
            // matches; generateJumpForBots later passes the length to single-player bots.
            lastPlayerJumpLength = playerJumpLength;
            lastPlayerScore = playerScore;

        }

        turnHumanId++;

        if (turnHumanId >= countHumansPlayers)
        {
            turnHumanId = 0;
            return true;
        }
        return false;
    }

    /// <summary>
    /// A record is stored only when a jumper controller is found and the landing was not a fall;
    /// preferences are saved only when the records manager reports a new local record.
    /// </summary>
    public void SaveUserRecord(float playerJumpLength)
    {
        if (jumperController == null)
        {
            Debug.Log("In Set Human Score Jumper Controller null");
            jumperController = GameObject.FindObjectOfType<JumperController>();
        }

        if (jumperController != null && jumperController.landType != LandType.FallDown) {
            if (recordsManager.setNewLocalRecord(hillId, playerJumpLength)) {
                userPreferences.Save(false);
            }
        }
    }
    /// <summary>
    /// Predict human player position if he would gain playerScore
    /// </summary>
    public int predictHumanPosition(float playerJumpLength, float playerScore)
    {

        PlayerScore humanPlayer = getHumanData();

        int oldPosition = humanPlayer.position;
        float tempScore = humanPlayer.score;
        float tempDist1 = humanPlayer.dist1;
        float tempDist2 = humanPlayer.dist2;

        List<PlayerScore> losersCandidate = new List<PlayerScore>();

        for (int i = 0; i < playersData.Count; i++) {
            if (playersData[i].position >= oldPosition) {//we need check only players with less score
                losersCandidate.Add(playersData[i]);
            }
        }

        switch (roundType) {
            case RoundType.ELIMINATIONS:
                humanPlayer.dist1 = playerJumpLength;
                humanPlayer.score = playerScore;

                break;
            case RoundType.SERIES1:
                humanPlayer.dist1 = playerJumpLength;
                humanPlayer.score = playerScore;

                break;
            case RoundType.SERIES2:
                humanPlayer.dist2 = playerJumpLength;
                humanPlayer.score = playerScore;

                break;
        }

        List<int> candidatePositions = losersCandidate.Select(x => x.position).ToList();
        // The returned list is discarded; the call is made for the positions it writes onto the
        // candidate objects, and losersCandidate keeps its original order so candidatePositions
        // still lines up for the restore below.
        sortPlayersByScore(losersCandidate);
        int newPosition = humanPlayer.position + (playersData.Count - losersCandidate.Count);
        for (int i = 0; i < losersCandidate.Count; i++) {
            losersCandidate[i].position = candidatePositions[i];
        }

        humanPlayer.score = tempScore;
        humanPlayer.dist1 = tempDist1;
        humanPlayer.dist2 = tempDist2;
        humanPlayer.position = oldPosition;

        return newPosition;
    }

    public PlayerScore getHumanData()
    {
        for (int i = 0; i < playersData.Count; i++) {
            if (playersData[i] is BotScore) {
                continue;
            }
            if (playersData[i].unique_id == humanPlayersOrder[turnHumanId]) {
                return playersData[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Last position that survives deletePlayersFromList in each round; unknown round types keep
    /// nobody.
    /// </summary>
    public virtual int getMaxWiningPosition()
    {
        switch (roundType) {

            case RoundType.ELIMINATIONS:
                return 50;
            case RoundType.SERIES1:
                return 30;
            case RoundType.SERIES2:
            case RoundType.END_GAME:
                return 75;
            default:
                return 0;

        }
    }

    // SINGLEGAME
    /// <summary>
    /// distrance of jump needed to reach jump for predicted max(if no KO)
    /// </summary>
    public float predictFirstPlace()
    {
        // Score to beat: any other human, or any bot whose position is at or after the human's
        // own.
        float myScore = 0;
        float bestScore = float.MinValue;

        PlayerScore human = getHumanData();
        for (int i = 0; i < playersData.Count; i++) {
            if (playersData[i] is BotScore) {
                if (playersData[i].score >= bestScore && playersData[i].position >= human.position) {
                    bestScore = playersData[i].score;
                }
            }
            else {
                if (playersData[i].unique_id == humanPlayersOrder[turnHumanId]) {
                    myScore = playersData[i].score;
                }
                else if (playersData[i].score >= bestScore) {
                    bestScore = playersData[i].score;
                }
            }
        }

        float diff = bestScore - myScore;
        // The margin is lowered by this fixed amount before it is turned into a distance.
        diff -= 52.5f;//to sure we will make first position
        Debug.Log("Predict 1st place: best_score=" + bestScore + " your_score=" + myScore + " diff_without_judges_points=" + diff);

        float predictDist = CalculateKPoints.getJumpLengthFromPoints(hillSize, kPoint, diff);

        // Rounds to the nearest half metre, e.g. 123.26 becomes 246.52, then 247, then 123.5; a
        // negative result is clamped to 0.
        predictDist = (float)(System.Math.Round((predictDist * 2), System.MidpointRounding.AwayFromZero) / 2);
        if (predictDist <= 0)
        {
            predictDist = 0;
        }
        return predictDist;
    }

    /// <summary>
    /// Only in the first two rounds of single-player or tournament games are human dist1 and score
    /// zeroed; dist2 is never touched here.
    /// </summary>
    public void clearHumanPlayerData()
    {

        if (gameType == GameType.SINGLEPLAYER || gameType == GameType.TOURNAMENT) {
            if (roundType == RoundType.ELIMINATIONS || roundType == RoundType.SERIES1) {
                for (int i = 0; i < playersData.Count; i++) {
                    if (playersData[i] is BotScore) {
                        continue;
                    }
                    playersData[i].dist1 = 0;
                    playersData[i].score = 0;
                }
            }
        }
    }

    /// <summary>
    /// Single-player bots get a score based on the last human jump length; tournament bots use
    /// their own routine; other game types generate nothing.
    /// </summary>
    public void generateJumpForBots()
    {
        Debug.Log(roundType);
        for (int i = 0; i < playersData.Count; i++) {
            if (playersData[i] is BotScore) {
                switch (gameType) {
                    case GameType.SINGLEPLAYER:
                        botDataGenerator.getNextScoreForBot((BotScore)playersData[i], lastPlayerJumpLength, roundType);
                        break;
                    case GameType.TOURNAMENT:
                        botDataGenerator.getNextScoreForBotTournament((BotScore)playersData[i], roundType);
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Sorts and renumbers positions, and replaces playersData with the sorted list, so later reads
    /// of position and list order agree.
    /// </summary>
    public List<PlayerScore> getScore()
    {
        playersData = sortPlayersByScore(playersData);
        return playersData;
    }

    /// <summary>
    /// Players cut by deletePlayersFromList; tournaments merge them back in calculateGlobalScore,
    /// and resetGame empties the list.
    /// </summary>
    List<PlayerScore> unqualified = new List<PlayerScore>();
    /// <summary>
    /// Relies on positions from a recent getScore. Tied players share a position, so a tie on the
    /// cut line keeps all of them: with a cut at 50, two players tied for 50th both stay.
    /// </summary>
    public void deletePlayersFromList()
    {
        List<PlayerScore> temp = new List<PlayerScore>();
        int maxWinningPosition = getMaxWiningPosition();
        for (int i = 0; i < playersData.Count; i++) {
            if (playersData[i].position <= maxWinningPosition) {
                temp.Add(playersData[i]);
            }
            else {
                unqualified.Add(playersData[i]);
            }
        }
        playersData = temp;
    }

    /// <summary>
    /// Stable sort by score, descending, then numbered 1..n. A neighbour that ties on score (and on
    /// the current series distance in the first three rounds) takes the earlier position; ties
    /// chain, and later numbering still counts by index, so scores 100, 100, 90 give positions 1,
    /// 1, 3. Positions are written onto the shared objects even though a new list is returned.
    /// </summary>
    private List<PlayerScore> sortPlayersByScore(List<PlayerScore> players)
    {
        players = players.OrderByDescending(x => x.score).ToList();
        for (int i = 0; i < players.Count; i++) {
            players[i].position = i + 1;
        }

        for (int i = 0; i < players.Count - 1; i++) {
            switch (roundType) {

                case RoundType.ELIMINATIONS:
                case RoundType.SERIES1:
                    if (players[i].dist1 == players[i + 1].dist1 && players[i].score == players[i + 1].score) {
                        players[i + 1].position = players[i].position;
                    }
                    break;
                case RoundType.SERIES2:
                    if (players[i].dist2 == players[i + 1].dist2 && players[i].score == players[i + 1].score) {
                        players[i + 1].position = players[i].position;
                    }
                    break;

                case RoundType.END_GAME:
                    if (players[i].score == players[i + 1].score) {
                        players[i + 1].position = players[i].position;
                    }
                    break;
            }

        }

        return players;
    }

    /// <summary>
    /// Eliminations lead to series 1 and series 1 to series 2. After series 2 the last hill ends
    /// the game, and any other hill restarts at the game type's first round, sets the next-map flag
    /// and adds round standings to the global score. END_GAME and unlisted rounds stay as they are.
    /// </summary>
    public RoundType setNextRound()
    {
        switch (roundType) {
            case RoundType.ELIMINATIONS:
                roundType = RoundType.SERIES1;
                break;
            case RoundType.SERIES1:
                roundType = RoundType.SERIES2;
                break;
            case RoundType.SERIES2:

                if (getCurrentMap() == getMaxMaps()) {
                    roundType = RoundType.END_GAME;

                }
                else
                {
                    switch (gameType)
                    {
                        case GameType.SINGLEPLAYER:
                            roundType = RoundType.ELIMINATIONS;
                            break;
                        case GameType.HOTSEAT:
                            roundType = RoundType.SERIES1;
                            break;

                        case GameType.TOURNAMENT:
                            roundType = RoundType.ELIMINATIONS;
                            break;
                    }
                    

                    nextMapFlag = true;
                    calculateGlobalScore(true);
                }
                break;


        }

        return roundType;
    }



    /// <summary>
    /// For each round player, finds or creates a matching globalScore entry by unique_id and adds
    /// the position bonus. With calcScoreForHuman false, only entries with a negative unique_id get
    /// the bonus. Tournaments first merge the unqualified players, rank everyone and rebuild
    /// globalScore from scratch, then add each player's stored classification score on top.
    /// </summary>
    public void calculateGlobalScore(bool calcScoreForHuman)
    {
        if (gameType == GameType.TOURNAMENT) {
            playersData.AddRange(unqualified);
            playersData = sortPlayersByScore(playersData);
            unqualified.Clear();
            globalScore.Clear();
        }

        // The round type is reset after the merge sort above, so that sort uses the tie rule of
        // the round just played.
        if (!calcScoreForHuman && gameType == GameType.TOURNAMENT) {
            roundType = RoundType.ELIMINATIONS;
        }

        for (int i = 0; i < playersData.Count; i++) {
            PlayerScore temp = null;
            for (int j = 0; j < globalScore.Count; j++) {
                if (playersData[i].unique_id == globalScore[j].unique_id) {
                    temp = globalScore[j];
                    break;
                }
            }

            if (temp == null) {
                temp = new PlayerScore(playersData[i].playerName, playersData[i].avatar, 0, 0, 0, 0, 0, 0, 0,Globals.GENDER.MALE);
                temp.helmetID = playersData[i].helmetID;
                temp.skisID = playersData[i].skisID;
                temp.suitID = playersData[i].suitID;
                temp.unique_id = playersData[i].unique_id;
                globalScore.Add(temp);
            }

            if (calcScoreForHuman) {
                setGlobalScore(temp, playersData[i]);
            }
            else {
                if (temp.unique_id < 0) {
                    setGlobalScore(temp, playersData[i]);
                }
            }
            if (globals.gameInfo.gameType == GameType.TOURNAMENT) {
                for (int k = 0; k < tournaments.tournamentsData.tournaments[tourID].classification.Count; k++) {
                    if (tournaments.tournamentsData.tournaments[tourID].classification[k].unique_id == temp.unique_id) {
                        temp.score += tournaments.tournamentsData.tournaments[tourID].classification[k].score;
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Adds the bossExp of the bonus entry matching the player's position; a position with no entry
    /// adds nothing.
    /// </summary>
    private void setGlobalScore(PlayerScore toSetObject, PlayerScore orginalObject)
    {
        int position = orginalObject.position;

        List<PositionBonus> temp = globals.playerExpInfo.positionBonus;

        for (int i = 0; i < temp.Count; i++) {
            if (position == temp[i].position) {
                toSetObject.score += temp[i].bossExp;
                break;
            }
        }
    }

    /// <summary>
    /// Read-and-clear: only the first call after setNextRound raises the flag returns true.
    /// </summary>
    public bool getNextMapFlag()
    {
        bool BUFFER = nextMapFlag;
        nextMapFlag = false;
        return BUFFER;
    }

    //HILL  SECTION
    public int getCurrentMap()
    {
        return currentHill + 1;
    }

    public int getMaxMaps()
    {
        return hillsId.Count();
    }

    /// <summary>
    /// Zeroes both distances and scores of the remaining players, then advances to the next hill;
    /// it must not be called on the last hill, or hillsId is indexed past its end.
    /// </summary>
    public void nextMap()
    {
        for (int i = 0; i < playersData.Count; i++) {
            playersData[i].dist1 = 0;
            playersData[i].dist2 = 0;
            playersData[i].score = 0;

        }

        currentHill++;
        loadHillData();
    }

    //HUMAN
    public virtual void addExpAndMoney()
    {
        int rankPos = -1;

        if (gameType == GameType.SINGLEPLAYER)
        {
            for (int i = 0; i < playersData.Count; i++)
            {
                if (playersData[i] is BotScore)
                {
                    continue;
                }

                rankPos = playersData[i].position;
            }

            if (rankPos != -1)
            {
                globals.playerExpInfo.addExp(rankPos, isBossGame);
                globals.lastPlayedHillBestRankingPosition = userPreferences.playerData.unlockedLevels.GetBestRankingPosition(hillId);

                userPreferences.playerData.unlockedLevels.SetBestRankingPosition(hillId, rankPos);

                userPreferences.Save(false);
            }
        }

        if (gameType == GameType.TOURNAMENT) {
            List<PlayerScore> scores = globals.gameInfo.getGlobalData();
            for (int i = 0; i < scores.Count; i++) {
                if (scores[i].unique_id >= 0) {
                    rankPos = scores[i].position;
                    break;
                }
            }

            if (rankPos != -1) {
                globals.playerExpInfo.addExpTour(rankPos, tourID);
            }
        }
    }

    /// <summary>
    /// Sorts and renumbers totals using the current round type's tie rule and keeps the sorted
    /// list.
    /// </summary>
    public List<PlayerScore> getGlobalData()
    {
        globalScore = sortPlayersByScore(globalScore);
        return globalScore;
    }

    /// <summary>
    /// In hotseat only, rebuilds the turn order from the chosen list read back to front, so when
    /// that list is sorted the lowest-ranked player jumps first. Other game types keep the current
    /// order.
    /// </summary>
    public void shuffleHumanPlayerOrder(bool global) {
        switch (gameType) {
            case GameType.SINGLEPLAYER:
                break;
            case GameType.HOTSEAT:
                List<PlayerScore> tempPlayerData = null;
                if (global) {
                    tempPlayerData = globalScore;
                }
                else {
                    tempPlayerData = playersData;
                }

                humanPlayersOrder.Clear();

                for (int i = tempPlayerData.Count - 1; i >= 0; i--) {
                    humanPlayersOrder.Add(tempPlayerData[i].unique_id);
                }

                break;
        }
    }

    public int PlayersCount()
    {
        return playersData.Count;
    }

    public virtual void setJumperController(JumperController jumper)
    {
        jumperController = jumper;
    }

    public void AddPlayerWinHill(PlayerWinHill playerInfo)
    {
        playersWinHill.Add(playerInfo);
    }

    protected JumperController jumperController;

    /// <summary>
    /// True only when a jumper controller has been set or found and its last landing was not a
    /// fall.
    /// </summary>
    public bool IsLastHumanJumpAccepted()
    {
        return (jumperController != null && jumperController.landType != LandType.FallDown);
    }

    public int tourID;
    public List<PlayerWinHill> playersWinHill = new List<PlayerWinHill>();

    private float lastPlayerJumpLength = 0;
    /// <summary>
    /// Starts at -2 and is written by setHumanScore; no method shown reads it.
    /// </summary>
    private float lastPlayerScore = -2;
}
