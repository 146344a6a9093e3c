/*
 * Builds and runs one round of play. LevelBase loads theme resources and places the environment,
 * the wheel segments, the players and the automatic emitters, then passes each tick on to players,
 * segments and subscribers. LevelEndless, LevelLevel and LevelPvP are the three modes. Each is
 * made by a static Create that adds the component to a new child of the game and calls the mode's
 * own Init, which prepares mode data before calling LevelBase.Init. Players and balls report back
 * through PlayerEmit, CrashBall and CrashSegment, which the modes override to count shots, bank
 * scores and advance or end the round. Scores are banked in cache fields and reach the mode's
 * panel on the next InvokeUpdate.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class LevelBase : MonoBehaviour
{
    public delegate void OnInvokeUpdate(float timDelta);
    /// <summary>
    /// Subscribers run after every player and segment on each InvokeUpdate tick.
    /// </summary>
    public OnInvokeUpdate onInvokeUpdate;

    internal Game game;
    internal Env env;
    protected int envXIndex;
    /// <summary>
    /// Holds only the GamePlayer children whose names were requested, sorted by name in descending
    /// order, so index 0 holds the highest name.
    /// </summary>
    internal List<GamePlayer> players = new List<GamePlayer>();
    internal List<Segment> segs = new List<Segment>();
    /// <summary>
    /// Distinct ball resource paths gathered from segment widgets, or names made by a mode before
    /// base Init.
    /// </summary>
    internal List<string> useBalls = new List<string>();
    /// <summary>
    /// Automatic emitters kept for this round; modes may later hide them or remove entries.
    /// </summary>
    internal List<EmiterClassicAuto> emiterAutos = new List<EmiterClassicAuto>();

    protected void Start()
    {
        // A game given to Init is kept; the parent Game is looked up only when none was set.
        if (game == null)
        {
            game = GetComponentInParent<Game>();
        }
    }

    protected void OnDestroy()
    {
        game = null;
    }

    protected void FlyInBalls()
    {
        if (emiterAutos.Count > 0)
        {
            // Each active emitter fires after (a + 1) times autoDelayDelta, so they fire one after
            // another. Inactive emitters still take up a slot: with emitter 1 hidden, emitter 2
            // waits 3 × autoDelayDelta.
            for (int a = 0; a < emiterAutos.Count; ++a)
            {
                if (emiterAutos[a].gameObject.activeSelf)
                {
                    emiterAutos[a].Emit((a + 1) * EmiterClassicAuto.autoDelayDelta);
                }
            }
        }
    }

    /// <summary>
    /// segments, modes, pos and isClockwise are read in parallel by index and must each be at least
    /// as long as segments. pIndexs names the player objects and automatic emitters to keep. With
    /// updateTheme false, segments keep their theme and useBalls is left to the caller.
    /// </summary>
    public virtual void Init(Game game, int envXIndex, string[] pIndexs, int[] segments, Segment.WheelMode[] modes, Vector2[] pos, bool[] isClockwise, bool updateTheme = true, bool enableAutoEmiter = true)
    {
        this.game = game;
        // The seed mixes a new GUID hash with the millisecond field of a DateTime value.
        int seed = Mathf.Abs(Guid.NewGuid().GetHashCode());
        DateTime nowTime = new DateTime();
        Utils.setRandomSeed(seed + nowTime.Millisecond);
        // Whole folders for the current ball and line themes, plus the score tips, are loaded
        // before anything is created.
        Resources.LoadAll(string.Format("{0}{1}", "prefabs/ball", GameUser.Instance.curBallTheme));
        Resources.LoadAll(string.Format("{0}{1}", "prefabs/line", GameUser.Instance.curLineTheme));
        Resources.LoadAll("prefabs/scoreTips");
        // Exact type check, so only the endless mode does this. One score tip is instantiated and
        // destroyed at once, so nothing of it remains.
        if (typeof(LevelEndless) == GetType())
        {
            Destroy(Instantiate(Resources.Load("prefabs/scoreTips/score")));
        }
        this.envXIndex = envXIndex;
        // The environment sits one unit below the level root, and its mRect size scales the
        // segment positions below.
        Widget envWidget = Widget.Create("prefabs/env", game.envThemeIndex, string.Format("{0}{1}", "envX", envXIndex));
        envWidget.transform.parent = transform;
        envWidget.transform.localPosition = new Vector3(0, -1, 0);
        envWidget.transform.localEulerAngles = Vector3.zero;
        env = envWidget.GetComponent<Env>();
        for (int i = 0; i < segments.Length; ++i)
        {
            Segment seg = Segment.Create(game.ballThemeIndex, segments[i], modes[i], this, updateTheme, isClockwise[i]);
            seg.transform.parent = transform;
            // pos is given in fractions of the environment rect; P4 maps y to +z and every other
            // player maps it to -z. Example: pos (0.5, 0.25) on a 10 by 20 rect gives (5, 0, 5)
            // for P4 and (5, 0, -5) otherwise.
            if (GameUser.Instance.pIndex == "P4")
            {
                seg.transform.localPosition = new Vector3(pos[i].x * env.mRect.width, 0, pos[i].y * env.mRect.height);
            }
            else
            {
                seg.transform.localPosition = new Vector3(pos[i].x * env.mRect.width, 0, -pos[i].y * env.mRect.height);
            }
            seg.transform.localEulerAngles = Vector3.zero;
            if (updateTheme)
            {
                Widget[] widgets = seg.GetComponentsInChildren<Widget>();
                foreach (Widget w in widgets)
                {
                    if (w.type == Widget.Type.BALL)
                    {
                        // Each ball widget path is recorded once, even when several segments use
                        // it.
                        if (!useBalls.Contains(w.loadPath))
                        {
                            useBalls.Add(w.loadPath);
                        }
                    }
                }
            }
            segs.Add(seg);
        }
        GamePlayer[] gps = env.GetComponentsInChildren<GamePlayer>();
        // The list is rebuilt so a second Init keeps no players from an earlier call.
        players = new List<GamePlayer>();
        for (int i = 0; i < gps.Length; ++i)
        {
            // Names must match exactly; unmatched players are hidden, not destroyed.
            if (Array.IndexOf(pIndexs, gps[i].name) != -1)
            {
                players.Add(gps[i]);
            }
            else
            {
                gps[i].gameObject.SetActive(false);
            }
        }
        if (players.Count > 1)
        {
            // Descending order: "P4" and "P0" become players[0] = "P4" and players[1] = "P0",
            // which LevelPvP relies on.
            players.Sort((GamePlayer x, GamePlayer y) => { return y.name.CompareTo(x.name); });
        }
        for (int i = 0; i < players.Count; ++i)
        {
            players[i].Init(this, true);
        }

        EmiterClassicAuto[] emitrAutos = GetComponentsInChildren<EmiterClassicAuto>();
        if (emitrAutos != null)
        {
            for (int i = 0; i < emitrAutos.Length; ++i)
            {
                // With a single index, an emitter is kept when its name contains that index. With
                // enableAutoEmiter false, every emitter is hidden.
                for (int j = 0; j < pIndexs.Length; ++j)
                {
                    if (enableAutoEmiter && emitrAutos[i].name.Contains(pIndexs[j]))
                    {
                        emitrAutos[i].Init(this);
                        emiterAutos.Add(emitrAutos[i]);
                    }
                    else
                    {
                        emitrAutos[i].gameObject.SetActive(false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Hook called when a player shoots; the base does nothing.
    /// </summary>
    public virtual void PlayerEmit(GamePlayer gp)
    {

    }

    /// <summary>
    /// Hook called for each crashed ball, with the delay before it crashes; the base does nothing.
    /// </summary>
    public virtual void CrashBall(EmiterBase emiter, Widget bb, float delay)
    {

    }

    /// <summary>
    /// Spawns a "+score" tip at a world position. After delay it grows from zero to full size in
    /// 0.32 s and moves by mvAdd over 1.2 s; when the move ends, iTween sends RemoveScore to this
    /// object with the tip as argument. Text and colour are set only if the prefab has a
    /// TextMeshPro.
    /// </summary>
    protected void AddScoreTip(int score, string tipPrefab, Vector3 pos, float delay = 0, Vector3 mvAdd = new Vector3(), Vector3 addRot = new Vector3(), Color c = new Color())
    {
        GameObject scorePre = Instantiate(Resources.Load(tipPrefab)) as GameObject;
        TMPro.TextMeshPro tmp = scorePre.GetComponent<TMPro.TextMeshPro>();
        if (tmp != null)
        {
            tmp.text = string.Format("+{0}", score);
            tmp.color = c;
        }
        scorePre.transform.SetParent(transform);
        scorePre.transform.position = pos;
        scorePre.transform.localScale = Vector3.zero;
        scorePre.transform.localEulerAngles += addRot;
        iTween.ScaleTo(scorePre, iTween.Hash(
            "scale", Vector3.one,
            "looptype", iTween.LoopType.none,
            "easetype", iTween.EaseType.easeInSine,
            "islocal", true,
            "delay", delay,
            "time", 0.32f
        ));
        iTween.MoveTo(scorePre, iTween.Hash(
            "position", pos + mvAdd,
            "looptype", iTween.LoopType.none,
            "easetype", iTween.EaseType.linear,
            "islocal", true,
            "delay", delay,
            "time", 1.2f,
            "oncompletetarget", gameObject,
            "oncompleteparams", scorePre,
            "oncomplete", "RemoveScore"
        ));
    }

    /// <summary>
    /// Called back by iTween by name from AddScoreTip, so renaming this method stops tip cleanup.
    /// </summary>
    void RemoveScore(GameObject go)
    {
        Destroy(go);
    }

    /// <summary>
    /// Crashes every ball still in MOVE status one after another and returns the time the last one
    /// goes. Example: three moving balls, delay 0.5 and CRASH_TIME_DELTA 0.1 give crashes at 0.6,
    /// 0.7 and 0.8 and a result of 0.8. With no moving ball it returns delay unchanged.
    /// </summary>
    protected float RemoveFloatBall(float delay)
    {
        BallBase[] balls = GetComponentsInChildren<BallBase>();
        int index = 0;
        for (int i = 0; i < balls.Length; ++i)
        {
            if (balls[i].status == BallBase.Status.MOVE)
            {
                index++;
                // CrashBall runs first, so the mode scores the ball before it is eliminated.
                CrashBall(balls[i].emiterBase, balls[i].widget, delay + index * BallBase.CRASH_TIME_DELTA);
                balls[i].Eliminate(0, true, delay + index * BallBase.CRASH_TIME_DELTA);
            }
        }
        return index * BallBase.CRASH_TIME_DELTA + delay;
    }

    /// <summary>
    /// Hook called when a segment is cleared; the base does nothing.
    /// </summary>
    public virtual void CrashSegment(Segment seg, float delay = 0)
    {

    }

    /// <summary>
    /// A loss also plays the crash sound and the director's end effect; a win only ends the game.
    /// </summary>
    public virtual void EndGame(bool isVictory = false)
    {
        game.EndGame();
        if (!isVictory)
        {
            FmodAudioSystem.PlayOneShot("event:/撞死");
            game.director.EffectEnd();
        }
    }

    /// <summary>
    /// Each tick goes to all players, then all segments, then onInvokeUpdate subscribers. Count is
    /// read again on each loop pass.
    /// </summary>
    public virtual void InvokeUpdate(float timDelta)
    {
        int i = 0;
        while (i < players.Count)
        {
            players[i].InvokeUpdate(timDelta);
            ++i;
        }
        i = 0;
        while (i < segs.Count)
        {
            segs[i].InvokeUpdate(timDelta);
            ++i;
        }
        if (onInvokeUpdate != null)
        {
            onInvokeUpdate(timDelta);
        }
    }
}
public class LevelEndless : LevelBase
{
    /// <summary>
    /// Creates the endless level on a new child of the game at the world origin and initializes it
    /// at once.
    /// </summary>
    public static LevelEndless Create(Game game, int envXIndex, int useBallNum, int segmentCode, Segment.WheelMode mode)
    {
        GameObject go = new GameObject();
        go.transform.parent = game.transform;
        go.transform.position = Vector3.zero;
        go.transform.eulerAngles = Vector3.zero;
        go.name = "LevelEndless";
        LevelEndless level = go.AddComponent<LevelEndless>();
        level.Init(game, envXIndex, useBallNum, segmentCode, mode);
        return level;
    }

    private GameEndlessPanel gep;
    /// <summary>
    /// Number of shots counted on the panel before the automatic emitters fly in balls.
    /// </summary>
    private const int maxIndicator = 5;
    /// <summary>
    /// Row n lists the emitter suffix digits shown at level n. Row 0 holds a single 0, later rows
    /// show more emitters, and row 6 shows all seven.
    /// </summary>
    private static int[][] emitrs = new int[7][] {
        new int[1],
        new int[2] { 1, 6 },
        new int[3] { 0, 2, 5 },
        new int[4] { 1, 3, 4, 6 },
        new int[5] { 0, 1, 2, 5, 6 },
        new int[6] { 1, 2, 3, 4, 5, 6 },
        new int[7] { 0, 1, 2, 3, 4, 5, 6 },
    };
    int curLevel;
    /// <summary>
    /// Pool of auto level layouts not yet used in this cycle. Picked entries are removed, and the
    /// pool refills from AutoLevels when it is empty.
    /// </summary>
    List<AutoLevelInfo> existLevels;

    /// <summary>
    /// Shows the emitters listed for curLevel and hides the rest. The last character of each
    /// emitter name is parsed as its digit, so names must end in a digit. Levels past row 6 use row
    /// 6. Example: at curLevel 3, an emitter ending in "4" is shown and one ending in "2" is
    /// hidden.
    /// </summary>
    void UpdateLevels()
    {
        int index = curLevel;
        // The sound plays only while a higher row remains, that is for curLevel below 6.
        if (index < emitrs.Length - 1)
        {
            FmodAudioSystem.PlayOneShot("event:/+Paotai");
        }
        index = index >= emitrs.Length ? emitrs.Length - 1 : index;
        for (int i = 0; i < emiterAutos.Count; ++i)
        {
            int emitIndex = int.Parse(emiterAutos[i].name.Substring(emiterAutos[i].name.Length - 1));
            bool flagEt = false;
            for (int j = 0; j < emitrs[index].Length; ++j)
            {
                if (emitIndex == emitrs[index][j])
                {
                    if (!emiterAutos[i].gameObject.activeSelf)
                    {
                        // Waiting balls are reset before a hidden emitter is shown again.
                        emiterAutos[i].ResetWaitBalls();
                        emiterAutos[i].gameObject.SetActive(true);
                    }
                    flagEt = true;
                    break;
                }
            }
            if (!flagEt)
            {
                emiterAutos[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// A segmentCode of -1 picks a random layout and drops it from the pool, so the next segment
    /// differs. useBalls is filled with "ball0" up to useBallNum − 1. base.Init gets updateTheme
    /// false, so it leaves that list alone. base.Init must run before RandomBall and UpdateLevels,
    /// because it creates segs[0] and the emitters.
    /// </summary>
    public void Init(Game game, int envXIndex, int useBallNum, int segmentCode, Segment.WheelMode mode)
    {
        int seed = Mathf.Abs(Guid.NewGuid().GetHashCode());
        DateTime nowTime = new DateTime();
        Utils.setRandomSeed(seed + nowTime.Millisecond);
        existLevels = new List<AutoLevelInfo>(AutoLevels.AutoLevelInfos.ToArray());
        if (segmentCode == -1)
        {
            // Random index into the pool; an empty AutoLevelInfos makes the modulo throw.
            int index = Utils.getRandomBySeed() % existLevels.Count;
            segmentCode = existLevels[index].segXIndex[envXIndex];
            existLevels.RemoveAt(index);
        }
        while (useBalls.Count < useBallNum)
        {
            useBalls.Add(string.Format("{0}{1}", "ball", useBalls.Count));
        }
        // isClockwise still holds its initial true here; GoNextSegment flips it for each later
        // segment.
        base.Init(game, envXIndex, new string[] { GameUser.Instance.pIndex }, new int[] { segmentCode }, new Segment.WheelMode[] { mode }, new Vector2[] { Vector2.zero }, new bool[] { isClockwise }, false, true);
        segs[0].RandomBall();

        curLevel = 0;
        curScore = 0;
        cacheScore = curScore;
        UpdateLevels();
        gep = FindObjectOfType<GameEndlessPanel>();
        gep.Init(maxIndicator);
    }

    public override void PlayerEmit(GamePlayer gp)
    {
        // The indicator shows shots left before the fly-in: 5 − 2 = 3 after two shots.
        gep.UpdateEmitNum(maxIndicator - players[0].emitNum);
    }

    internal int curScore;
    int cacheScore;
    /// <summary>
    /// At level n each ball scores n + 1, so curLevel 2 gives +3 in levelColors[2]; levels past the
    /// colour array reuse its last colour. Points go to cacheScore and reach the panel on the next
    /// InvokeUpdate. Nothing is scored unless the game is running.
    /// </summary>
    public override void CrashBall(EmiterBase emiter, Widget bb, float delay)
    {
        if (game.status != Game.Status.RUNNING)
        {
            return;
        }
        Vector3 pos = bb.transform.position;
        pos.y = 2;
        AddScoreTip(curLevel + 1, "prefabs/scoreTips/score", pos, delay, new Vector3(0, 0, 1), Vector3.zero, Res.levelColors[(curLevel < Res.levelColors.Length ? curLevel : Res.levelColors.Length - 1)]);
        cacheScore += (curLevel + 1);
    }

    /// <summary>
    /// When the last segment is cleared, the player is locked and moving balls are crashed. The
    /// next segment comes after those crashes finish.
    /// </summary>
    public override void CrashSegment(Segment seg, float delay = 0)
    {
        if (segs.Contains(seg))
        {
            seg.EndSelf(delay);
            segs.Remove(seg);
        }
        if (segs.Count <= 0)
        {
            players[0].SwitchLock(false);
            float dy = RemoveFloatBall(delay);
            StartCoroutine(GoNextSegment(seg.mode, dy));
        }
    }

    bool isClockwise = true;

    /// <summary>
    /// Waits for the ball crashes plus 0.48 s. Then it builds the next segment at the origin with
    /// the opposite turn direction and the cleared segment's mode. It raises curLevel, updates the
    /// panel and emitters, fills the segment and unlocks the player.
    /// </summary>
    IEnumerator GoNextSegment(Segment.WheelMode mode, float delay)
    {
        FmodAudioSystem.PlayOneShot("event:/Xiaochu_all");
        yield return new WaitForSeconds(delay + 0.48f);

        isClockwise = !isClockwise;

        int index = Utils.getRandomBySeed() % existLevels.Count;
        Segment newSeg = Segment.Create(game.ballThemeIndex, existLevels[index].segXIndex[envXIndex], mode, this, false, isClockwise);
        newSeg.transform.parent = transform;
        newSeg.transform.localPosition = Vector3.zero;
        newSeg.transform.localEulerAngles = Vector3.zero;
        segs.Add(newSeg);

        existLevels.RemoveAt(index);
        // Layouts repeat only after a full cycle through the pool.
        if (existLevels.Count <= 0)
        {
            existLevels = new List<AutoLevelInfo>(AutoLevels.AutoLevelInfos.ToArray());
        }

        curLevel++;
        gep.UpdateLevel(curLevel);
        UpdateLevels();
        segs[0].RandomBall();
        players[0].SwitchLock(true);
    }

    /// <summary>
    /// Ignored once the game is FINISH, so only the first call flushes the score and schedules the
    /// end panel.
    /// </summary>
    public override void EndGame(bool isVictory = false)
    {
        if (game.status == Game.Status.FINISH)
        {
            return;
        }
        // Flushes score still held in cacheScore, since InvokeUpdate may not run again.
        gep.UpdateScore(cacheScore - curScore, cacheScore);
        base.EndGame(isVictory);
        StartCoroutine(ShowGameEnd());
    }

    IEnumerator ShowGameEnd()
    {
        yield return new WaitForSeconds(2.4f);
        gep.GameEnd();
    }

    /// <summary>
    /// These hide the base methods; Unity calls them by name and they only forward.
    /// </summary>
    new void Start()
    {
        base.Start();
    }

    new void OnDestroy()
    {
        base.OnDestroy();
    }

    /// <summary>
    /// After the sixth shot (emitNum above 5), the automatic emitters fly in balls and the counter
    /// and indicator reset to full. Banked score is then shown as the gain since the last update.
    /// </summary>
    public override void InvokeUpdate(float timDelta)
    {
        base.InvokeUpdate(timDelta);
        if (players[0].emitNum > maxIndicator)
        {
            FlyInBalls();
            players[0].emitNum = 0;
            gep.UpdateEmitNum(maxIndicator);
        }
        if (curScore != cacheScore)
        {
            gep.UpdateScore(cacheScore - curScore, cacheScore);
            curScore = cacheScore;
        }
    }
}
public class LevelLevel : LevelBase
{
    /// <summary>
    /// Creates a level-mode round from entry levelIndex of the Levels table.
    /// </summary>
    public static LevelLevel Create(Game game, int levelIndex)
    {
        GameObject go = new GameObject();
        go.transform.parent = game.transform;
        go.transform.position = Vector3.zero;
        go.transform.eulerAngles = Vector3.zero;
        go.name = "LevelLevel";
        LevelLevel level = go.AddComponent<LevelLevel>();
        level.Init(game, levelIndex);
        return level;
    }

    private LevelInfo levelInfo;
    private GameLevelPanel glp;

    /// <summary>
    /// Set by EndGame; ShowGameEnd reads it to choose the delay.
    /// </summary>
    internal bool isVictory;

    public void Init(Game game, int levelIndex)
    {
        levelInfo = Levels.LevelInfos[levelIndex];
        base.Init(game, levelInfo.envXIndex, new string[] { GameUser.Instance.pIndex }, levelInfo.segs, levelInfo.modes, levelInfo.centerPos, levelInfo.isClockwises);
        // The first level always gives the player "ball2" as the first waiting ball.
        if (levelIndex == 0)
        {
            Queue<string> waitBalls = new Queue<string>();
            waitBalls.Enqueue("ball2");
            players[0].emiter.ResetWaitBalls(waitBalls);
        }
        int i = 0;
        // Destroys emitters whose name digit is not in levelInfo.emits, or all of them when emits
        // is null. i advances only when an emitter is kept, because RemoveAt shifts the next entry
        // into slot i.
        while (i < emiterAutos.Count)
        {
            if (levelInfo.emits == null || Array.IndexOf(levelInfo.emits, int.Parse(emiterAutos[i].name.Substring(emiterAutos[i].name.Length - 1))) == -1)
            {
                Destroy(emiterAutos[i].gameObject);
                emiterAutos.RemoveAt(i);
            }
            else
            {
                ++i;
            }
        }
        if (emiterAutos.Count > 0)
        {
            FmodAudioSystem.PlayOneShot("event:/+Paotai");
        }
        glp = FindObjectOfType<GameLevelPanel>();
        glp.Init(levelInfo.emitJudge);
    }

    public override void PlayerEmit(GamePlayer gp)
    {
        glp.UpdateEmitNum(levelInfo.emitJudge - players[0].emitNum);
    }

    /// <summary>
    /// Level mode scores no balls.
    /// </summary>
    public override void CrashBall(EmiterBase emiter, Widget bb, float delay)
    {
        if (game.status != Game.Status.RUNNING)
        {
            return;
        }
    }

    /// <summary>
    /// Clearing the last segment locks the player, crashes moving balls and wins once they finish.
    /// Otherwise only the clear sound plays after delay.
    /// </summary>
    public override void CrashSegment(Segment seg, float delay = 0)
    {
        if (segs.Contains(seg))
        {
            seg.EndSelf(delay);
            segs.Remove(seg);
        }
        if (segs.Count <= 0)
        {
            players[0].SwitchLock(false);
            float dy = RemoveFloatBall(delay);
            StartCoroutine(ToVictory(dy));
        }
        else
        {
            StartCoroutine(ToRemoveSound(delay));
        }
    }

    IEnumerator ToRemoveSound(float delay)
    {
        yield return new WaitForSeconds(delay);
        FmodAudioSystem.PlayOneShot("event:/Xiaochu_all");
    }

    IEnumerator ToVictory(float delay)
    {
        yield return new WaitForSeconds(delay);
        EndGame(true);
    }

    public override void EndGame(bool isVictory = false)
    {
        if (game.status == Game.Status.FINISH)
        {
            return;
        }
        this.isVictory = isVictory;
        base.EndGame(isVictory);
        StartCoroutine(ShowGameEnd());
    }

    IEnumerator ShowGameEnd()
    {
        // The panel appears after 0.48 s on a win and after 2.4 s on a loss.
        yield return new WaitForSeconds(isVictory ? 0.48f : 2.4f);
        glp.GameEnd();
    }

    new void Start()
    {
        base.Start();
    }

    new void OnDestroy()
    {
        base.OnDestroy();
    }

    public override void InvokeUpdate(float timDelta)
    {
        base.InvokeUpdate(timDelta);
        // An emitJudge of 0 or less turns off the fly-in. Otherwise it fires once emitNum passes
        // emitJudge, such as on the fourth shot for emitJudge 3.
        if (levelInfo.emitJudge > 0 && players[0].emitNum > levelInfo.emitJudge)
        {
            FlyInBalls();
            players[0].emitNum = 0;
            glp.UpdateEmitNum(levelInfo.emitJudge);
        }
    }
}
public class LevelPvP : LevelBase
{
    public static LevelPvP Create(Game game, int envXIndex, int useBallNum, int segmentCode, Segment.WheelMode mode)
    {
        GameObject go = new GameObject();
        go.transform.parent = game.transform;
        go.transform.position = Vector3.zero;
        go.transform.eulerAngles = Vector3.zero;
        go.name = "LevelPvP";
        LevelPvP level = go.AddComponent<LevelPvP>();
        level.Init(game, envXIndex, useBallNum, segmentCode, mode);
        return level;
    }

    /// <summary>
    /// Number of ball types for this round; Init overwrites it.
    /// </summary>
    [HideInInspector]
    public int useBallNum = 6;

    private GamePvPPanel gpp;
    internal int p1Score;
    int p1CacheScore;
    internal int p2Score;
    int p2CacheScore;

    /// <summary>
    /// Seconds left in the current turn; every turn change resets it to 30.
    /// </summary>
    float curWaitTim;
    const float waitCountTime = 30;
    bool isP1Turn = true;
    /// <summary>
    /// Players "P4" and "P0" share one segment that turns clockwise, with automatic emitters
    /// disabled. After the base sort, players[0] is "P4" (first player) and players[1] is "P0". The
    /// first player starts unlocked with a full 30 s countdown.
    /// </summary>
    public void Init(Game game, int envXIndex, int useBallNum, int segmentCode, Segment.WheelMode mode)
    {
        this.useBallNum = useBallNum;
        int seed = Mathf.Abs(Guid.NewGuid().GetHashCode());
        DateTime nowTime = new DateTime();
        Utils.setRandomSeed(seed + nowTime.Millisecond);
        if (segmentCode == -1)
        {
            // Random layout from AutoLevels; unlike endless mode, nothing is removed.
            segmentCode = AutoLevels.AutoLevelInfos[Utils.getRandomBySeed() % AutoLevels.AutoLevelInfos.Count].segXIndex[envXIndex];
        }
        while (useBalls.Count < useBallNum)
        {
            useBalls.Add(string.Format("{0}{1}", "ball", useBalls.Count));
        }
        base.Init(game, envXIndex, new string[] { "P4", "P0" }, new int[] { segmentCode }, new Segment.WheelMode[] { mode }, new Vector2[] { Vector2.zero }, new bool[] { true }, false, false);
        segs[0].RandomBall();

        p1Score = 0;
        p1CacheScore = p1Score;

        p2Score = 0;
        p2CacheScore = p2Score;

        isP1Turn = true;
        players[0].SwitchLock(true);
        players[1].SwitchLock(false);
        curWaitTim = waitCountTime;
        gpp = FindObjectOfType<GamePvPPanel>();
        gpp.Init(isP1Turn);
        gpp.UpdateCountP1(waitCountTime);
    }

    /// <summary>
    /// Every shot passes the turn: the shooter is locked, the opponent unlocked, and the countdown
    /// reset to 30 s. The shooter is matched by name against players[0].
    /// </summary>
    public override void PlayerEmit(GamePlayer gp)
    {
        if (gp.name == players[0].name)
        {
            isP1Turn = false;
            gpp.TurnSwitch(isP1Turn);
            gpp.UpdateCountP2(waitCountTime);
            players[0].SwitchLock(false);
            players[1].SwitchLock(true);
        }
        else
        {
            isP1Turn = true;
            gpp.TurnSwitch(isP1Turn);
            gpp.UpdateCountP1(waitCountTime);
            players[0].SwitchLock(true);
            players[1].SwitchLock(false);
        }
        curWaitTim = waitCountTime;
    }

    public override void CrashBall(EmiterBase emiter, Widget bb, float delay)
    {
        if (game.status != Game.Status.RUNNING)
        {
            return;
        }
        Vector3 pos = bb.transform.position;
        pos.y = 2;
        // Balls from emitter "P4" score for the first player with a blue flag moving along +z. Any
        // other emitter scores for the second player with a red flag moving along -z and turned
        // 180 degrees.
        if (emiter.name == "P4")
        {
            p1CacheScore++;
            AddScoreTip(1, "prefabs/scoreTips/blueFlag", pos, delay, new Vector3(0, 0, 1), new Vector3(0, 0, 0));
        }
        else
        {
            p2CacheScore++;
            AddScoreTip(1, "prefabs/scoreTips/redFlag", pos, delay, new Vector3(0, 0, -1), new Vector3(0, 180, 0));
        }
    }

    public override void CrashSegment(Segment seg, float delay = 0)
    {
        if (segs.Contains(seg))
        {
            seg.EndSelf(delay);
            segs.Remove(seg);
        }
        // With no segments left, both players lock and moving balls crash; the round ends as a win
        // once they finish.
        if (segs.Count <= 0)
        {
            players[0].SwitchLock(false);
            players[1].SwitchLock(false);
            float dy = RemoveFloatBall(delay);
            StartCoroutine(ToVictory(dy));
        }
    }

    IEnumerator ToVictory(float delay)
    {
        yield return new WaitForSeconds(delay);
        EndGame(true);
    }

    /// <summary>
    /// Only the first call before FINISH flushes both scores and schedules the end panel.
    /// </summary>
    public override void EndGame(bool isVictory = false)
    {
        if (game.status == Game.Status.FINISH)
        {
            return;
        }
        gpp.UpdateScoreP1(p1CacheScore - p1Score, p1CacheScore);
        gpp.UpdateScoreP2(p2CacheScore - p2Score, p2CacheScore);
        base.EndGame(isVictory);
        StartCoroutine(ShowGameEnd(isVictory));
    }

    IEnumerator ShowGameEnd(bool isVictory)
    {
        yield return new WaitForSeconds(isVictory ? 0.48f : 2.4f);
        gpp.GameEnd();
    }

    new void Start()
    {
        base.Start();
    }

    new void OnDestroy()
    {
        base.OnDestroy();
    }

    /// <summary>
    /// Counts down the turn. At or below zero, a player still touching is made to shoot; otherwise
    /// PlayerEmit passes the turn and resets the timer. The active countdown and any banked score
    /// gains then go to the panel.
    /// </summary>
    public override void InvokeUpdate(float timDelta)
    {
        base.InvokeUpdate(timDelta);
        curWaitTim -= timDelta;
        if (curWaitTim <= 0)
        {
            if (isP1Turn && players[0].touchStarted)
            {
                players[0].PlayerShot();
            }
            else if (!isP1Turn && players[1].touchStarted)
            {
                players[1].PlayerShot();
            }
            else
            {
                PlayerEmit(isP1Turn ? players[0] : players[1]);
            }
        }
        if (isP1Turn)
        {
            gpp.UpdateCountP1(curWaitTim);
        }
        else
        {
            gpp.UpdateCountP2(curWaitTim);
        }
        if (p1Score != p1CacheScore)
        {
            gpp.UpdateScoreP1(p1CacheScore - p1Score, p1CacheScore);
            p1Score = p1CacheScore;
        }
        if (p2Score != p2CacheScore)
        {
            gpp.UpdateScoreP2(p2CacheScore - p2Score, p2CacheScore);
            p2Score = p2CacheScore;
        }
    }
}
