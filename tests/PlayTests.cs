/*
 * Plays the game through the test harness: each test types settings into the panel fields, drives
 * touches with press, move, release or drag commands, and steps the engine frame by frame. It then
 * checks balls, bricks, the ball counter and stage numbers. Balls and Pieces read live state on
 * each call. StepUntil advances frames until a condition holds or a frame limit passes. Shoot aims
 * from the shooter's current spot, so it belongs where the shooter is ready. FinishVolley then
 * waits for the balls to come home and the next row to arrive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PlayTests : GameTest
{
    /// <summary>
    /// Fetched through GameDirector on every use rather than stored in a field.
    /// </summary>
    private TouchController Touch { get { return GameDirector.Instance.touchController; } }

    private List<BallMovement> Balls()
    {
        // Only active objects with a BallMovement count, and the shooter is left out. Right after
        // a release only the first ball is in the list, and the rest join as they launch; the
        // first test records launch frames that way.
        return Engine.AllObjects().Where(g => g.activeInHierarchy && g != Touch.shooter).Select(g => g.GetComponent<BallMovement>()).Where(b => b != null).ToList();
    }

    /// <summary>
    /// Bricks and items alike come from the stage's id-to-object map, which Has also reads, so a
    /// piece leaves both as soon as the stage drops it.
    /// </summary>
    private List<GeneralBrick> Pieces() { return Stage.GetBrickState().Values.Select(o => o.GetComponent<GeneralBrick>()).ToList(); }

    /// <summary>
    /// Gives the first piece with that tag, or null when none is left; items are told apart by tags
    /// such as "it_coin".
    /// </summary>
    private GeneralBrick Piece(string tag) { return Pieces().FirstOrDefault(b => b.tag == tag); }

    /// <summary>A finger from the shooter toward the target (the aim runs from the shooter to it), then release.</summary>
    private void Shoot(Vector2 t)
    {
        // The aim starts wherever the shooter stands now, which moves after each volley.
        Vector2 s = Touch.guidePosStartFrom;
        // Invariant formatting keeps a dot as the decimal mark under any machine culture.
        Do(FormattableString.Invariant($"press {s.x} {s.y}"), FormattableString.Invariant($"move {t.x} {t.y}"), "release");
    }

    /// <summary>
    /// Returns the number of frames stepped, and the condition is checked before each step, so a
    /// condition that is already true returns 0.
    /// </summary>
    private int StepUntil(Func<bool> done, int frames = 3600)
    {
        int i = 0;
        while (!done() && i++ < frames) Engine.Step();
        return i;
    }

    /// <summary>Until the balls are back and the next row has come (0.1 s later).</summary>
    private void FinishVolley()
    {
        // It also stops when a dialog opens, because a game-over popup halts play and the shooter
        // would never become ready.
        StepUntil(() => Stage.IsReadyToShoot() || Dialog);
        Do("wait 0.2");
    }

    private void NewGame(params string[] fields)
    {
        // The tutorial flag is cleared before the game starts.
        Asset.isTutorial = false;
        Do("call UIMain.ClickGame", "wait 1");
        // Each field is "name value" typed into the input of that name, e.g. "balls 3" goes into
        // InputField_balls.
        foreach (string f in fields) Do("type InputField_" + f);
    }

    /// <summary>
    /// The on-screen count of balls still waiting to be fired.
    /// </summary>
    private string BallsText { get { return GameObject.Find("TextBalls").GetComponent<Text>().text; } }

    private bool Dialog { get { return GameDirector.Instance.dialogs.IsDlgShowing(); } }

    /// <summary>
    /// Each new row lands at x 1, while older pieces move down one x per volley (checked at the end
    /// of the second test).
    /// </summary>
    private IEnumerable<Brick> NewRow() { return Pieces().OfType<Brick>().Where(b => b.x == 1); }

    private bool Has(GeneralBrick b) { return Stage.GetBrickState().ContainsKey(b.id); }

    [Fact]
    public void AimDrawsTheBendingPathLocksAndFiresTheBallsOneByOne()
    {
        NewGame("balls 3");
        // Neither a bare tap nor a drag that ends at 0 1 fires a volley, so no ball is out and the
        // counter still reads 3.
        Do("press 0 -2.5", "release", "press 0 -2.5", "move 0 3.6", "move 0 1", "release", "wait 0.1");
        Assert.Empty(Balls());
        Assert.Equal("3", BallsText);
        // Aiming low to the left bends the guide off the left wall. Its dots reach past x -2.3,
        // and the last dot lies right of the leftmost.
        Do("press 0 -2.5", "move -1.5 0", "wait 0.1");
        var dots = Engine.AllObjects().Where(g => g.activeInHierarchy && g.name == "GuideDot").ToList();
        List<Vector2> guide = dots.Select(g => (Vector2)g.transform.position).ToList();
        Assert.True(guide.Count > 10 && guide.Min(p => p.x) < -2.3f && guide.Last().x > guide.Min(p => p.x) + 0.1f);
        Assert.False(Touch.isGuideFixed);
        // After the aim is held still for 2.1 s, the guide locks and its first dot turns a colour
        // with almost no blue.
        Do("wait 2.1");
        Assert.True(Touch.isGuideFixed);
        Assert.True(dots[0].GetComponent<SpriteRenderer>().color.b < 0.05f);

        Do("release");
        // The release fires the first ball at once, so the counter drops from 3 to 2.
        Assert.Equal("2", BallsText);
        BallMovement first = Balls().Single();
        var path = new List<Vector2>();
        var launched = new Dictionary<BallMovement, int> { { first, 0 } };
        // frame is compared before it is incremented, so the first ball's preset 0 lines up with
        // the first check, and later balls get the frame of the check that first sees them.
        int frame = -1;
        StepUntil(() =>
        {
            // The old value is 2 on the third check after the release, and by then every guide dot
            // must be gone.
            if (frame++ == 2) Assert.DoesNotContain(Engine.AllObjects(), g => g.activeInHierarchy && g.name == "GuideDot");
            // Records the first ball until Unity destroys it, after which the overloaded == makes
            // the reference compare equal to null.
            if (first != null) path.Add(first.transform.position);
            foreach (var b in Balls()) if (!launched.ContainsKey(b)) launched[b] = frame;
            return Stage.IsReadyToShoot();
        });
        // Every guide dot lies within 0.15 of some point the first ball passed, so the drawn path,
        // bounce included, matches the flight.
        Assert.All(guide, d => Assert.True(path.Min(p => (p - d).magnitude) < 0.15f));
        // The three balls leave 30 frames apart: at 0, 30 and 60.
        Assert.Equal(new[] { 0, 30, 60 }, launched.Values.OrderBy(f => f).ToArray());
        Assert.Equal(Stage.countOfBalls.ToString(), BallsText);
    }

    [Fact]
    public void BallsWearBricksDownReturnToTheFirstBackAndTheRowsMoveDown()
    {
        // With items switched off, the rows hold only bricks. The straight-up first volley only
        // brings a row onto the board.
        NewGame("2x 1", "genItemBall 0", "genItemETC 0", "cell 0.75", "balls 3");
        Do("drag 0 -2.5 0 0");
        FinishVolley();
        var before = Pieces().ToDictionary(b => b.id, b => b.x);
        Brick target = Pieces().OfType<Brick>().First();
        // At this setting a fresh brick starts at 2, so the first hit takes it to 1 and a later
        // one breaks it.
        Assert.Equal(2, target.duration);
        SpriteRenderer look = target.transform.Find("RenderGroup/brick_base").GetComponent<SpriteRenderer>();
        Color color = look.color;
        Shoot(target.transform.position);
        // Stepping stops at the first hit: the brick's colour changes with its duration, but no
        // crash sound has played yet.
        StepUntil(() => target.duration < 2);
        Assert.Equal(1, target.duration);
        Assert.NotEqual(color, look.color);
        Assert.DoesNotContain("brick_crash", log.ToString());

        var last = new Dictionary<BallMovement, Vector2>();
        // Keeps each ball's last position before it disappears on landing.
        StepUntil(() => { foreach (var b in Balls()) last[b] = b.transform.position; return Stage.IsReadyToShoot(); });
        Do("wait 0.2");
        Assert.Contains("play once brick_crash1", log.ToString());
        Assert.False(Has(target));
        // The shooter moves to where the first ball came back, which is still on y -2.5 but off x
        // 0. The guide start and the shooter sprite agree on that spot.
        Vector2 back = Touch.guidePosStartFrom;
        Assert.Equal(-2.5f, back.y);
        Assert.NotEqual(0f, back.x);
        Assert.Equal(back, (Vector2)Touch.shooter.transform.position);
        Assert.Equal(3, last.Count);
        // All three balls ended within 0.3 of that spot, so the later balls gather at the first
        // one's landing point.
        Assert.All(last.Values, p => Assert.True((p - back).magnitude < 0.3f));
        Assert.Equal(2, Stage._stage);
        Assert.Equal(2, Asset.MaxStage);
        // Every old piece moved down exactly one x, and every piece absent before the volley sits
        // at x 1.
        foreach (GeneralBrick b in Pieces()) Assert.Equal(before.ContainsKey(b.id) ? before[b.id] + 1 : 1, b.x);
    }

    [Fact]
    public void SpeedButtonHalvesTheIntervalAndSkipEndsTheVolley()
    {
        NewGame("balls 3");
        Do("call UIGamePlay.OnClickButton speed");
        Assert.Equal(Color.yellow, GameObject.Find("ButtonSpeed").GetComponent<Image>().color);
        Assert.Equal(Stage.MaxVelocityOfBalls, Stage.velocityOfBalls);
        // After 0.26 s at top speed the counter reads 1, so two of the three balls have left. With
        // balls still out, the skip button is on.
        Do("drag 0 -2.5 -1 0", "wait 0.26");
        Assert.Equal("1", BallsText);
        Assert.Contains("ButtonSkipNext:on", Player.Show());
        // removeballs clears every ball at once and ends the volley: the stage becomes 2 and the
        // shooter is ready.
        Do("call UIGamePlay.OnClickButton removeballs", "wait 0.2");
        Assert.Empty(Balls());
        Assert.Equal(2, Stage._stage);
        Assert.True(Stage.IsReadyToShoot());
        // A second press toggles the speed back to white and the lowest velocity.
        Do("call UIGamePlay.OnClickButton speed");
        Assert.Equal(Color.white, GameObject.Find("ButtonSpeed").GetComponent<Image>().color);
        Assert.Equal(Stage.MinVelocityOfBalls, Stage.velocityOfBalls);
    }

    [Fact]
    public void BreakingTheLastBrickShowsAllClearAndPaysFive()
    {
        // Starts from the game's own defaults with no typed fields; the target is the first piece
        // tagged "brick".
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
        // Stage 8 with 15x on gives the incoming row duration 13 after one volley.
        NewGame("15x 1", "2x 0", "stage 8", "unknownBrick 1");
        Do("drag 0 -2.5 0 0");
        FinishVolley();
        Assert.All(NewRow(), b => Assert.Equal(13, b.duration));
        // Typing stage 18 and playing one volley gives duration 38, and nothing is hidden yet. One
        // more volley reaches stage 20, where new bricks show "?" and stay under 40.
        Do("type InputField_2x 1", "type InputField_stage 18", "drag 0 -2.5 0 0");
        FinishVolley();
        Assert.All(NewRow(), b => Assert.Equal(38, b.duration));
        Assert.DoesNotContain(Pieces().OfType<Brick>(), b => b.isUnKnown);
        Do("drag 0 -2.5 0 0");
        FinishVolley();
        Assert.Equal(20, Stage._stage);
        Assert.All(NewRow(), b => Assert.True(b.isUnKnown && b.duration < 40 && b.TextNotation.GetComponent<Text>().text == "?"));
    }

    [Fact]
    public void BrickReachingTheBottomRowOpensTheContinuePopup()
    {
        NewGame("2x 1", "stage 20");
        // At most 8 rounds, each firing one ball to the left, clearing it with skip and letting
        // the rows move down; the loop stops once a dialog shows.
        for (int i = 0; i < 8 && !Dialog; i++)
        {
            Do("drag 0 -2.5 -1 0", "call UIGamePlay.OnClickButton removeballs", "wait 0.3");
        }
        Assert.Contains("dialogs: CanvasPopupGameRelay", Player.Show());
        // The continue popup comes when a brick has reached x 8.
        Assert.Contains(Pieces(), b => b.x == 8 && b.tag == "brick");
    }

    /// <summary>A row holding that item (a coin when no other kind is chosen), past the early-stage odds so the fields count.</summary>
    private GeneralBrick RowWith(string item)
    {
        // Stage 31 is set directly in the assets, so the item fields are past the early-stage
        // odds.
        Asset.CurrentStage = 31;
        // Ball items use genItemBall, and every other kind uses genItemETC. genBrick is 1 only for
        // the cross.
        var fields = new List<string> { "genItemBall " + (item == "it_ball" ? 1 : 0), "genItemETC " + (item == "it_ball" ? 0 : 1), "genBrick " + (item == "it_cross" ? 1 : 0) };
        // For "it_bounce" the key Bounce lowers to "it_bounce" and gets 1, while the other four
        // get 0. "it_coin" and "it_ball" match none of them, so all five stay 0.
        foreach (string k in new[] { "Bounce", "Cross", "Double", "Hole", "Random" }) fields.Add("item" + k + " " + ("it_" + k.ToLower() == item ? 1 : 0));
        NewGame(fields.Concat(new[] { "cell 0.75" }).ToArray());
        Do("drag 0 -2.5 0 0");
        FinishVolley();
        // Null when the row came without that item.
        return Piece(item);
    }

    [Theory]
    [InlineData("it_ball")]
    [InlineData("it_coin")]
    [InlineData("it_bounce")]
    [InlineData("it_cross")]
    [InlineData("it_double")]
    [InlineData("it_hole")]
    [InlineData("it_random")]
    public void ItemsActOnTheBallThatTouchesThem(string item)
    {
        GeneralBrick it = RowWith(item);
        if (item == "it_cross")
        {
            // For the cross, one more volley with the other items off adds a further row, and skip
            // ends it early before the item is targeted.
            Do("type InputField_genItemETC 0", "drag 0 -2.5 0 0", "call UIGamePlay.OnClickButton removeballs");
            FinishVolley();
        }
        Vector2 at = it.transform.position;
        long coins = Asset.CoinRemained;
        // Records every brick's duration before the shot, to see which ones the item changes.
        var hits = Pieces().OfType<Brick>().ToDictionary(b => b, b => b.duration);
        Shoot(at);
        // Right after the release, only the first ball is in flight.
        BallMovement ball = Balls().Single();
        switch (item)
        {
            case "it_ball":
                StepUntil(() => !Has(it));
                Assert.Equal(2, Stage.countOfBalls);
                break;
            case "it_coin":
                StepUntil(() => !Has(it));
                Assert.Equal(coins + 1, Asset.CoinRemained);
                break;
            case "it_bounce":
                int dips = 0;
                float y = 0;
                // Counts each downward pass through y -2.6, below the shooter line. A destroyed
                // ball reads as 0, above that line, so its vanishing adds no dip.
                StepUntil(() => { float now = ball == null ? 0 : ball.transform.position.y; if (now < -2.6f && y >= -2.6f) dips++; y = now; return ball == null; });
                Assert.Equal(1, dips);
                break;
            case "it_cross":
                Dictionary<Brick, int> changed = null;
                StepUntil(() =>
                {
                    // hits is re-read after each frame without a match, so changed only ever holds
                    // one frame's effect. The loop ends on the first frame where more than one
                    // brick lost duration.
                    changed = hits.Where(h => h.Key.duration != h.Value).ToDictionary(h => h.Key, h => h.Value);
                    if (changed.Count > 1) return true;
                    hits = hits.Keys.ToDictionary(b => b, b => b.duration);
                    return false;
                });
                // Exactly the bricks sharing the item's x or its y changed, each by one, and at
                // least one of them shares its y.
                Assert.Equal(hits.Keys.Where(b => b.x == it.x || b.y == it.y).OrderBy(b => b.id), changed.Keys.OrderBy(b => b.id));
                Assert.All(changed, h => Assert.Equal(h.Value - 1, h.Key.duration));
                Assert.Contains(changed.Keys, b => b.y == it.y);
                break;
            case "it_double":
                StepUntil(() => Balls().Count == 2);
                // The split leaves two balls about 30 degrees apart, and neither can be split
                // again.
                Assert.InRange(Vector2.Angle(Balls()[0].direction, Balls()[1].direction), 29.5f, 30.5f);
                Assert.All(Balls(), b => Assert.False(b.isDuplicable));
                break;
            case "it_hole":
                StepUntil(() => ball == null);
                Do("wait 0.2");
                // The hole takes the ball, so there is no landing spot and the shooter stays at 0
                // -2.5, while the stage still advances.
                Assert.Equal(new Vector2(0, -2.5f), Touch.guidePosStartFrom);
                Assert.Equal(2, Stage._stage);
                break;
            case "it_random":
                Vector2 way = ball.direction;
                // Stepping stops at the first change of direction. It must happen within 0.75 of
                // the item and turn by more than 0.1 but less than 89.2 degrees.
                StepUntil(() => ball.direction != way);
                Assert.True(((Vector2)ball.transform.position - at).magnitude < 0.75f);
                Assert.InRange(Vector2.Angle(way, ball.direction), 0.1f, 89.2f);
                break;
        }
        // Ball, coin and hole items vanish on the first touch. The other items stay until the
        // volley ends.
        Assert.Equal(item != "it_ball" && item != "it_coin" && item != "it_hole", Has(it));
        FinishVolley();
        Assert.False(Has(it));
    }

    [Fact]
    public void BallItemGivesOneBallWhenTwoBallsReachItInOneStep()
    {
        GeneralBrick it = RowWith("it_ball");
        int balls = Stage.countOfBalls;
        // Two balls start on the item in the same frame, both moving up. Within 10 frames the item
        // is taken, and the count must rise by exactly one.
        Stage.CreateBall(it.transform.position, Vector2.up);
        Stage.CreateBall(it.transform.position, Vector2.up);
        StepUntil(() => !Has(it), 10);
        Assert.Equal(balls + 1, Stage.countOfBalls);
    }

    [Fact]
    public void LongPlayKeepsEveryBallInsideTheWallsOutOfTheBricksAndMoving()
    {
        NewGame("balls 20", "genItemETC 1");
        Do("call UIGamePlay.OnClickButton speed");
        // The fixed seed 5 makes the 30 aims repeatable.
        var rnd = new System.Random(5);
        var bad = new Dictionary<BallMovement, int>();
        var anchor = new Dictionary<BallMovement, Tuple<Vector2, int>>();
        for (int v = 0; v < 30; v++)
        {
            if (Dialog) Do("call UIPopupRelay.OnClickClose", "call UIPopupEnd.OnClickGame");
            StepUntil(() => Stage.IsReadyToShoot());
            // Aims range from 15 to 165 degrees.
            float angle = (float)(15 + rnd.NextDouble() * 150) * Mathf.Deg2Rad;
            Vector2 s = Touch.guidePosStartFrom, d = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle));
            // The target is pulled in along the aim so its x stays within 2.6. From x 2 at 30
            // degrees, d.x is 0.866 and the factor is min(1, 0.6 / 0.866) ≈ 0.69, which puts the
            // target at x 2.6.
            Shoot(s + d * Math.Min(1f, (2.6f - Math.Abs(s.x)) / Math.Max(0.01f, Math.Abs(d.x))));
            int frames = StepUntil(() =>
            {
                // Balls resting on the shooter line are left out.
                foreach (BallMovement b in Balls().Where(b => b.transform.position.y != -2.5f))
                {
                    Vector2 p = b.transform.position;
                    float r = b.radius;
                    // The walls are x ±2.625, top 3.5 and bottom -3.25, moved in by the radius
                    // with 0.01 slack. A brick is entered when the centres are closer than the
                    // radius plus 0.2625.
                    bool wrong = Math.Abs(p.x) > 2.625f - r + 0.01f || p.y > 3.5f - r + 0.01f || p.y < -3.25f + r - 0.01f
                        || Pieces().OfType<Brick>().Any(k => ((Vector2)k.transform.position - p).magnitude < r + 0.2625f - 0.01f);
                    // one step past a wall or into a brick is mended by the next step; two are not
                    bad[b] = wrong && bad.ContainsKey(b) ? bad[b] + 1 : wrong ? 1 : 0;
                    Assert.True(bad[b] < 2, "ball out at " + p);
                    // anchor keeps where and when a ball last moved more than 0.5; staying inside
                    // that distance for 120 frames counts as stuck.
                    if (!anchor.ContainsKey(b) || (anchor[b].Item1 - p).magnitude > 0.5f) anchor[b] = Tuple.Create(p, Engine.frameCount);
                    Assert.True(Engine.frameCount - anchor[b].Item2 < 120, "ball stuck at " + p);
                }
                return Stage.IsReadyToShoot() || Dialog;
            });
            // a ball flying level between the walls (the game lets it) is sent home by skip
            if (frames > 3600) Do("call UIGamePlay.OnClickButton removeballs");
            Do("wait 0.2");
        }
        // Over the 30 volleys the best stage must have reached at least 10.
        Assert.True(Asset.MaxStage >= 10);
    }
}
