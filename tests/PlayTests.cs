using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

public class PlayTests : GameTest
{
    private TouchController Touch { get { return GameDirector.Instance.touchController; } }

    private List<BallMovement> Balls()
    {
        return Engine.AllObjects().Where(g => g.activeInHierarchy && g.GetComponent<BallMovement>() != null && g != Touch.shooter)
            .Select(g => g.GetComponent<BallMovement>()).ToList();
    }

    private List<GeneralBrick> Pieces() { return Stage.GetBrickState().Values.Select(o => o.GetComponent<GeneralBrick>()).ToList(); }

    private GeneralBrick Piece(string tag) { return Pieces().FirstOrDefault(b => b.tag == tag); }

    private static string At(Vector2 p) { return p.x.ToString(CultureInfo.InvariantCulture) + " " + p.y.ToString(CultureInfo.InvariantCulture); }

    /// <summary>A finger from the shooter toward the target (the aim runs from the shooter to it), then release.</summary>
    private void Shoot(Vector2 target) { Do("press " + At(Touch.guidePosStartFrom), "move " + At(target), "release"); }

    private int StepUntil(Func<bool> done, int frames = 3600)
    {
        int i = 0;
        while (!done() && i++ < frames) Engine.Step();
        return i;
    }

    /// <summary>Until the balls are back and the next row has come (0.1 s later).</summary>
    private void FinishVolley()
    {
        StepUntil(() => Stage.IsReadyToShoot() || GameDirector.Instance.dialogs.IsDlgShowing());
        Do("wait 0.2");
    }

    private void NewGame(params string[] fields)
    {
        Asset.isTutorial = false;
        Do("call UIMain.ClickGame", "wait 1");
        foreach (string f in fields) Do("type InputField_" + f);
    }

    private static float Off(Vector2 d, Vector2 a, Vector2 b)
    {
        Vector2 ab = b - a;
        float t = ab.sqrMagnitude > 0 ? Mathf.Clamp01(Vector2.Dot(d - a, ab) / ab.sqrMagnitude) : 0;
        return (a + ab * t - d).magnitude;
    }

    private string BallsText { get { return GameObject.Find("TextBalls").GetComponent<UnityEngine.UI.Text>().text; } }

    [Fact]
    public void AimDrawsTheBendingPathLocksAndFiresTheBallsOneByOne()
    {
        NewGame("balls 3");
        Do("press 0 -2.5", "release", "press 0 -2.5", "move 0 3.6", "move 0 1", "release", "wait 0.1");
        Assert.Empty(Balls());
        Assert.Equal("3", BallsText);
        Do("press 0 -2.5", "move -1.5 0", "wait 0.1");
        var dots = Engine.AllObjects().Where(g => g.activeInHierarchy && g.name == "GuideDot").ToList();
        List<Vector2> guide = dots.Select(g => (Vector2)g.transform.position).ToList();
        Assert.True(guide.Count > 10 && guide.Min(p => p.x) < -2.3f && guide.Last().x > guide.Min(p => p.x) + 0.1f);
        Assert.False(Touch.isGuideFixed);
        Do("wait 2.1");
        Assert.True(Touch.isGuideFixed);
        Assert.True(dots[0].GetComponent<SpriteRenderer>().color.b < 0.05f);

        Do("release");
        Assert.Equal("2", BallsText);
        BallMovement first = Balls().Single();
        var path = new List<Vector2>();
        var launched = new Dictionary<BallMovement, int> { { first, 0 } };
        int frame = -1;
        StepUntil(() =>
        {
            if (frame++ == 2) Assert.DoesNotContain(Engine.AllObjects(), g => g.activeInHierarchy && g.name == "GuideDot");
            if (first != null) path.Add(first.transform.position);
            foreach (var b in Balls()) if (!launched.ContainsKey(b)) launched[b] = frame;
            return Stage.IsReadyToShoot();
        });
        Assert.All(guide, d => Assert.True(Enumerable.Range(1, path.Count - 1).Min(i => Off(d, path[i - 1], path[i])) < 0.1f));
        Assert.Equal(new[] { 0, 30, 60 }, launched.Values.OrderBy(f => f).ToArray());
        Assert.Equal(Stage.countOfBalls.ToString(), BallsText);
    }

    [Fact]
    public void BallsWearBricksDownReturnToTheFirstBackAndTheRowsMoveDown()
    {
        NewGame("2x 1", "genItemBall 0", "genItemETC 0", "cell 0.75", "balls 3");
        Do("drag 0 -2.5 0 0");
        FinishVolley();
        var before = Pieces().ToDictionary(b => b.id, b => b.x);
        Brick target = Pieces().OfType<Brick>().First();
        Assert.Equal(2, target.duration);
        SpriteRenderer look = target.transform.Find("RenderGroup/brick_base").GetComponent<SpriteRenderer>();
        Color color = look.color;
        Shoot(target.transform.position);
        StepUntil(() => target.duration < 2);
        Assert.Equal(1, target.duration);
        Assert.NotEqual(color, look.color);
        Assert.DoesNotContain("brick_crash", log.ToString());

        var last = new Dictionary<BallMovement, Vector2>();
        StepUntil(() => { foreach (var b in Balls()) last[b] = b.transform.position; return Stage.IsReadyToShoot(); });
        Do("wait 0.2");
        Assert.Contains("play once brick_crash1", log.ToString());
        Assert.False(Stage.GetBrickState().ContainsKey(target.id));
        Vector2 back = Touch.guidePosStartFrom;
        Assert.Equal(-2.5f, back.y);
        Assert.NotEqual(0f, back.x);
        Assert.Equal(back, (Vector2)Touch.shooter.transform.position);
        Assert.Equal(3, last.Count);
        Assert.All(last.Values, p => Assert.True((p - back).magnitude < 0.3f));
        Assert.Equal(2, Stage._stage);
        Assert.Equal(2, Asset.MaxStage);
        Assert.Contains(Pieces(), b => b.x == 1);
        foreach (GeneralBrick b in Pieces()) Assert.Equal(before.ContainsKey(b.id) ? before[b.id] + 1 : 1, b.x);
    }

    [Fact]
    public void SpeedButtonHalvesTheIntervalAndSkipEndsTheVolley()
    {
        NewGame("balls 3");
        Do("call UIGamePlay.OnClickButton speed");
        Assert.Equal(Color.yellow, GameObject.Find("ButtonSpeed").GetComponent<UnityEngine.UI.Image>().color);
        Assert.Equal(Stage.MaxVelocityOfBalls, Stage.velocityOfBalls);
        Do("drag 0 -2.5 -1 0", "wait 0.26");
        Assert.Equal("1", BallsText);
        Assert.Contains("ButtonSkipNext:on", Player.Show());
        Do("call UIGamePlay.OnClickButton removeballs", "wait 0.2");
        Assert.Empty(Balls());
        Assert.Equal(2, Stage._stage);
        Assert.True(Stage.IsReadyToShoot());
        Do("call UIGamePlay.OnClickButton speed");
        Assert.Equal(Color.white, GameObject.Find("ButtonSpeed").GetComponent<UnityEngine.UI.Image>().color);
        Assert.Equal(Stage.MinVelocityOfBalls, Stage.velocityOfBalls);
    }

    [Fact]
    public void BreakingTheLastBrickShowsAllClearAndPaysFive()
    {
        Do("call UIMain.ClickGame", "wait 1");
        Shoot(Piece("brick").transform.position);
        StepUntil(() => Piece("brick") == null);
        Assert.NotNull(GameObject.Find("AllClear(Clone)"));
        Assert.Equal(5, Asset.CoinRemained);
        Do("wait 2.1");
        Assert.Null(GameObject.Find("AllClear(Clone)"));
    }

    [Fact]
    public void LaterStagesGrowDurationsAndHideSomeFromStageTwenty()
    {
        NewGame("15x 1", "2x 0", "stage 8", "unknownBrick 1");
        Do("drag 0 -2.5 0 0");
        FinishVolley();
        Assert.All(Pieces().OfType<Brick>().Where(b => b.x == 1), b => Assert.Equal(13, b.duration));
        Do("type InputField_2x 1", "type InputField_stage 18", "drag 0 -2.5 0 0");
        FinishVolley();
        Assert.All(Pieces().OfType<Brick>().Where(b => b.x == 1), b => Assert.Equal(38, b.duration));
        Assert.DoesNotContain(Pieces().OfType<Brick>(), b => b.isUnKnown);
        Do("drag 0 -2.5 0 0");
        FinishVolley();
        Assert.Equal(20, Stage._stage);
        Assert.All(Pieces().OfType<Brick>().Where(b => b.x == 1), b => Assert.True(b.isUnKnown && b.duration < 40 && b.TextNotation.GetComponent<UnityEngine.UI.Text>().text == "?"));
    }

    [Fact]
    public void BrickReachingTheBottomRowOpensTheContinuePopup()
    {
        NewGame("2x 1", "stage 20");
        for (int i = 0; i < 8 && !GameDirector.Instance.dialogs.IsDlgShowing(); i++)
        {
            Do("drag 0 -2.5 -1 0", "call UIGamePlay.OnClickButton removeballs", "wait 0.3");
        }
        Assert.Contains("dialogs: CanvasPopupGameRelay", Player.Show());
        Assert.Contains(Pieces(), b => b.x == 8 && b.tag == "brick");
    }
}
