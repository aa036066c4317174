/*
 * Plays the game through Engine the way the program does, holding keys for counted frames of 1/60
 * s and clicking buttons, then checks objects found by name, positions, Animator parameters and
 * the score text. Play and PlayQuiet build the scene that every test starts from. PlayQuiet also
 * removes the spawner and its enemies, so a test adds exactly the enemies it needs through Spawn.
 * Engine, Time and Input are static, and the frame count behind Time.time is never reset, so each
 * test loads a scene afresh and measures absolute times from a recorded start. Destroy and scene
 * loads only take effect at the end of a Step, which is why the setup helpers step a frame after
 * them.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The engine's state is static.
[assembly: CollectionBehavior( DisableTestParallelization = true )]

/// <summary>
/// One test a job of the game, played as the start plays it: the scenes that it registers, buttons
/// clicked, keys held for frames. Then the rules that the jobs rest on.
/// </summary>
public class GameTests {

    /// <summary>
    /// Takes two frames: a scene load asked for by the click is carried out at the end of the
    /// first, and the Game objects run Start in the second, so the player and UI are ready on
    /// return.
    /// </summary>
    static void Play() {
        Scenes.Register();
        // Reset because an earlier test may have quit, and Step runs no frames while quit is true.
        Engine.quit = false;
        Engine.Load( 0 );
        Engine.Click( "StartButton" );
        Engine.Step( 2 );
    }

    // The game with spawning stopped and the spawned enemies gone; gives an enemy prefab.
    static GameObject PlayQuiet() {
        Play();
        GameObject spawner = GameObject.Find( "SpawnManager" );
        // The prefab is read from the spawner's private field before the spawner goes. Prefabs
        // were never added to Engine.objects, so Named finds only spawned enemies. Destroy only
        // queues them, and the Step below removes them along with any coroutine they own.
        GameObject prefab = Field<GameObject>( spawner.GetComponent<SpawnManager>(), "_enemy0" );
        Object.Destroy( spawner );
        Named( "Enemy" ).ForEach( Object.Destroy );
        Engine.Step( 1 );
        return prefab;
    }

    // As the spawner does it: start and tour are set before the enemy's Start.
    static GameObject Spawn( GameObject prefab, Vector3 start, params Vector3[] tour ) {
        // The clone joins Engine.objects with Start not yet run, so the start and tour set here
        // are in place when the next Step starts it.
        Enemy enemy = Object.Instantiate( prefab ).GetComponent<Enemy>();
        enemy.start = start;
        enemy.tour = tour;
        return enemy.gameObject;
    }

    static Vector3 V( float x, float y ) => new Vector3( x, y, 0 );
    static List<GameObject> Named( string name ) => Engine.objects.FindAll( o => o.name == name );
    /// <summary>
    /// A wrong field name makes GetField give null, and the read then throws
    /// NullReferenceException.
    /// </summary>
    static T Field<T>( object o, string name ) =>
        (T)o.GetType().GetField( name, BindingFlags.Instance | BindingFlags.NonPublic ).GetValue( o );
    static Player Player => GameObject.Find( "Player" ).GetComponent<Player>();
    /// <summary>
    /// Values come back boxed, so an expected value must have the type its setter used: 2 for
    /// SetInteger, true for SetBool.
    /// </summary>
    static object Animated( string name, string parameter ) =>
        GameObject.Find( name ).GetComponent<Animator>().parameters[parameter];
    static string Score => GameObject.Find( "Score" ).GetComponent<Text>().text;

    [Fact]
    public void StartButtonLoadsTheGameScene() {
        Play();
        Assert.Equal( 1, SceneManager.GetActiveScene().buildIndex );
        Assert.Equal( -4, Player.transform.position.y );
        Assert.Equal( "Score:   0", Score );
    }

    [Fact]
    public void QuitButtonOnTheMenuQuits() {
        Scenes.Register();
        Engine.quit = false;
        Engine.Load( 0 );
        Assert.True( Engine.Click( "QuitButton" ) );
        Assert.True( Engine.quit );
    }

    [Fact]
    public void PlayerMovesOnTheHorizontalAxisAtItsSpeed() {
        PlayQuiet();
        Engine.Step( 60, KeyCode.RightArrow );
        // 60 frames of 1/60 s make one second, so x = 6 means 6 units a second; A counts as left
        // like LeftArrow, and half a second back leaves 6 - 3 = 3.
        Assert.Equal( 6, Player.transform.position.x, 0.01 );
        Engine.Step( 30, KeyCode.A );
        Assert.Equal( 3, Player.transform.position.x, 0.01 );
    }

    [Fact]
    public void JFiresLasersThatFlyUpNoFasterThanTheFireDelay() {
        PlayQuiet();
        Engine.Step( 1, KeyCode.J );
        GameObject laser = Assert.Single( Named( "Laser" ) );
        // Holding J for 18 frames in all (0.3 s) still gives one laser; the second appears within
        // two more frames.
        Engine.Step( 17, KeyCode.J );
        Assert.Single( Named( "Laser" ) );
        // Worked through: 17 frames at 11 units a second from -3.47 give -3.47 + 187/60 ≈ -0.353.
        Assert.Equal( -3.47 + 17 * 11 / 60.0, laser.transform.position.y, 0.001 );
        Engine.Step( 2, KeyCode.J );
        Assert.Equal( 2, Named( "Laser" ).Count );
        Engine.Step( 60 );
        Assert.Empty( Named( "Laser" ) );
    }

    [Fact]
    public void HoldingKChargesAndReleasingFiresABeamThatHoldsFadesAndGoes() {
        PlayQuiet();
        Engine.Step( 60, KeyCode.K );
        Assert.Equal( 2, Animated( "BeamBall", "beamSize" ) );
        // The release frame: Input.GetKeyUp is true only in the first frame without a key that was
        // held in the frame before.
        Engine.Step( 1 );
        GameObject beam = Assert.Single( Named( "Beam" ) );
        // Scale and collider width both follow beamSize: 2 gives scale 2 and width 0.03 × 2 =
        // 0.06.
        Assert.Equal( 2, beam.transform.localScale.x );
        Assert.Equal( 0.06, beam.GetComponent<BoxCollider2D>().size.x, 0.001 );
        SpriteRenderer sprite = beam.GetComponent<SpriteRenderer>();
        Engine.Step( 17 );
        Assert.Equal( 1, sprite.color.a );
        Engine.Step( 10 );
        Assert.InRange( sprite.color.a, 0.1, 0.9 );
        Engine.Step( 15 );
        Assert.Empty( Named( "Beam" ) );
    }

    [Fact]
    public void EnemyFliesThroughItsTourTurningGraduallyThenStraightAndLeavesBelowTheScreen() {
        // The enemy starts at (-5, 5) with waypoints (-5, 0) and (1, -2); the loop records one
        // position a frame until the enemy leaves Engine.objects or 300 frames pass.
        GameObject enemy = Spawn( PlayQuiet(), V( -5, 5 ), V( -5, 0 ), V( 1, -2 ) );
        List<Vector3> path = new List<Vector3>();
        for ( int i = 0; i < 300 && Engine.objects.Contains( enemy ); i++ ) {
            Engine.Step( 1 );
            path.Add( enemy.transform.position );
        }
        // One frame down from y = 5 at 5 units a second gives 5 - 5/60 ≈ 4.917.
        Assert.Equal( 5 - 5 / 60.0, path[0].y, 0.001 );
        // Straight at the first waypoint; below it, turning at most 0.5° a frame toward the second;
        // below the last, straight on.
        Assert.All( path.Where( p => p.y > 0 ), p => Assert.Equal( -5, p.x, 0.001 ) );
        for ( int i = 2; i < path.Count; i++ ) {
            Vector3 a = path[i - 1] - path[i - 2], b = path[i] - path[i - 1];
            // The signed angle between two successive steps, in degrees, from atan2 of their cross
            // and dot products. Heading down and then toward (1, -2) is a counterclockwise turn,
            // so every turn must be zero or positive.
            double turn = System.Math.Atan2( a.x * b.y - a.y * b.x, a.x * b.x + a.y * b.y ) * 180 / System.Math.PI;
            Assert.InRange( turn, 0, path[i - 2].y < -2 ? 0.001 : 0.501 );
        }
        // The last point is where the enemy stood in the frame that removed it, because the loop
        // records a position after each Step.
        Assert.InRange( path.Last().x, -4.7, 1 );
        Assert.InRange( path.Last().y, -5.4, -5.3 );
        Assert.DoesNotContain( enemy, Engine.objects );
    }

    [Fact]
    public void LaserHitDestroysTheEnemyWithAFadingExplosionAndScoresItsPoints() {
        // _enemy0 is worth 10 points, as Scenes sets 10 × (0 + 1). It flies straight down x = 0
        // into the laser fired from the player's x = 0.
        GameObject enemy = Spawn( PlayQuiet(), V( 0, 2 ), V( 0, -5.3f ) );
        Engine.Step( 1, KeyCode.J );
        Engine.Step( 20 );
        Assert.DoesNotContain( enemy, Engine.objects );
        Assert.Empty( Named( "Laser" ) );
        Assert.Single( Named( "X" ) );
        Assert.Equal( "Score:   10", Score );
        // The explosion is gone within 70 more frames, about 1.2 s.
        Engine.Step( 70 );
        Assert.Empty( Named( "X" ) );
    }

    [Fact]
    public void ContactCostsAHeartAndGivesThreeSecondsOfInvincibility() {
        GameObject prefab = PlayQuiet();
        // Worked through: both boxes are 1 × 1, so they overlap only when their centres are less
        // than 1 apart. Starting at y -3 above the player at -4, the two are exactly 1 apart at
        // the first frame's trigger check, so the hit comes in the second frame, after the enemy
        // has moved down.
        GameObject rammer = Spawn( prefab, V( 0, -3 ), V( 0, -5.3f ) );
        Engine.Step( 3 );
        Assert.DoesNotContain( rammer, Engine.objects );
        Assert.Single( Named( "X" ) );
        Assert.Null( GameObject.Find( "Heart_3" ) );
        Assert.Equal( true, Animated( "Player", "Invincible" ) );
        // Within the 3 s: contact costs nothing and kills nothing; no shooting or charging.
        GameObject second = Spawn( prefab, V( 0, -3 ), V( 0, -5.3f ) );
        Engine.Step( 3 );
        Assert.Contains( second, Engine.objects );
        Assert.NotNull( GameObject.Find( "Heart_2" ) );
        Engine.Step( 30, KeyCode.K );
        Engine.Step( 1, KeyCode.J );
        Assert.Equal( 0, Animated( "BeamBall", "beamSize" ) );
        Assert.Empty( Named( "Laser" ) );
        // Counting from the hit in the second frame of the first Step(3): 175 frames later (about
        // 2.92 s) invincibility still holds, and 180 frames later (3 s) it has ended.
        Engine.Step( 140 );
        Assert.Equal( true, Animated( "Player", "Invincible" ) );
        Engine.Step( 5 );
        Assert.Equal( false, Animated( "Player", "Invincible" ) );
    }

    [Fact]
    public void LosingTheLastHeartEndsTheGameWithAWhiteExplosionAndAQuitButton() {
        GameObject prefab = PlayQuiet();
        string[] hearts = { "Heart_1", "Heart_2", "Heart_3" };
        for ( int lives = 2; lives >= 0; lives-- ) {
            // Until the last heart goes, Find gives no active QuitButton, so Click returns false.
            Assert.False( Engine.Click( "QuitButton" ) );
            // 181 frames is just over 3 s, so each new rammer meets a player who is no longer
            // invincible. Hearts go from Heart_3 down, so after each hit the first `lives` names
            // are still found.
            Engine.Step( 181 );
            Spawn( prefab, V( 0, -3 ), V( 0, -5.3f ) );
            Engine.Step( 3 );
            Assert.Equal( hearts.Take( lives ), hearts.Where( h => GameObject.Find( h ) != null ) );
        }
        Assert.Null( GameObject.Find( "Player" ) );
        Assert.Single( Named( "WhiteX" ) );
        Assert.Equal( "GAME OVER", GameObject.Find( "GameOver" ).GetComponent<Text>().text );
        Assert.True( Engine.Click( "QuitButton" ) );
        Assert.True( Engine.quit );
    }

    [Fact]
    public void PowerUpsFallAndGiveABulletOrAShorterFireDelayByTag() {
        Enemy enemy = PlayQuiet().GetComponent<Enemy>();
        TextWriter console = System.Console.Out;
        StringWriter log = new StringWriter();
        // Debug.Log writes to Console.Out, so redirecting it lets the test read the pickup
        // message; the output is restored before the asserts.
        System.Console.SetOut( log );
        GameObject bullet = Object.Instantiate( Field<GameObject>( enemy, "_powerup0" ), V( 0, -1 ), Quaternion.identity );
        Engine.Step( 30 );
        Assert.True( bullet.transform.position.y < -2 );
        Engine.Step( 30 );
        System.Console.SetOut( console );
        Assert.DoesNotContain( bullet, Engine.objects );
        Assert.Contains( "bullets: 2", log.ToString() );
        // This prefab carries the tag PlusFireRate, because Scenes tags each power-up with its own
        // name.
        Object.Instantiate( Field<GameObject>( enemy, "_powerup1" ), V( 0, -1 ), Quaternion.identity );
        Engine.Step( 60 );
        Assert.Empty( Named( "PlusFireRate" ) );
        // Two lasers a shot, every 0.25 s (15 frames).
        Engine.Step( 14, KeyCode.J );
        // Each shot is two lasers: the first at frame 1, the next 15 frames (0.25 s) later at
        // frame 16, so 14 frames show 2 lasers and 17 show 4.
        Assert.Equal( 2, Named( "Laser" ).Count );
        Engine.Step( 3, KeyCode.J );
        Assert.Equal( 4, Named( "Laser" ).Count );
    }

    [Fact]
    public void SpawnerSendsLinearFleetsOfSixAndTriangularFleetsInFormationOnShrinkingIntervals() {
        Play();
        // Time.time keeps counting across tests, so birth times are measured from here.
        float begin = Time.time;
        Dictionary<GameObject, double> born = new Dictionary<GameObject, double>();
        // 18.75 s: the last linear fleet launched is whole, the next one not yet begun.
        for ( int i = 0; i < 1125; i++ ) {
            // 1125 frames × 1/60 s = 18.75 s. TryAdd keeps the time each enemy was first seen.
            Named( "Enemy" ).ForEach( e => born.TryAdd( e, Time.time - begin ) );
            Engine.Step( 1 );
        }
        // A linear fleet shares one tour; each ship of a triangular fleet has its own.
        var byTour = born.Keys.GroupBy( e => e.GetComponent<Enemy>().tour ).ToList();
        // GroupBy on a tour array compares references, so enemies only group together when they
        // hold the very same array.
        var linear = byTour.Where( g => g.Count() > 1 ).Select( g => g.Select( e => born[e] ).ToList() ).ToList();
        // A fleet of single-tour enemies is the set of ships first seen in the same frame, which
        // is why the exact double key works.
        var triangular = byTour.Where( g => g.Count() == 1 ).GroupBy( g => born[g.Single()] ).ToList();
        Assert.Equal( new[] { 0, 3.5, 6.5, 9, 11, 13, 15, 17 }, linear.Select( f => f[0] ), new Near() );
        foreach ( List<double> fleet in linear ) {
            Assert.Equal( Enumerable.Range( 0, 6 ).Select( i => fleet[0] + 0.3 * i ), fleet, new Near() );
        }
        Assert.Equal( new[] { 0, 4.5, 8.5, 12, 15, 17.5 }, triangular.Select( f => f.Key ), new Near() );
        foreach ( var fleet in triangular ) {
            // 3, 6, 10 and 15 are the sums 1 + 2 up to 1 + 2 + 3 + 4 + 5.
            Assert.Contains( fleet.Count(), new[] { 3, 6, 10, 15 } );
            // The formation: every ship's tour is the same, relative to its start.
            Enemy[] ships = fleet.Select( g => g.Single().GetComponent<Enemy>() ).ToArray();
            foreach ( Enemy ship in ships ) {
                Vector3 offset = ship.start - ships[0].start;
                for ( int k = 0; k < ship.tour.Length; k++ ) {
                    Assert.Equal( 0, ( ship.tour[k] - ships[0].tour[k] - offset ).magnitude, 0.001 );
                }
            }
        }
    }

    [Fact]
    public void PowerUpsStopAtThreeBulletsAndAFiftiethFireDelayAndUnknownOnesDoNothing() {
        Enemy enemy = PlayQuiet().GetComponent<Enemy>();
        // Placed at y -3.5, half a unit above the player, so the boxes overlap at once. Its tag
        // matches no power-up, and the laser counts below show that nothing changed.
        GameObject unknown = Object.Instantiate( Field<GameObject>( enemy, "_powerup0" ), V( 0, -3.5f ), Quaternion.identity );
        unknown.tag = "Shield";
        Engine.Step( 2 );
        Assert.DoesNotContain( unknown, Engine.objects );
        // One laser a shot, every 0.3 s.
        Engine.Step( 35, KeyCode.J );
        // With one laser a shot every 0.3 s, the shots fall at frame 1 and near frame 19; a third
        // would come after frame 35.
        Assert.Equal( 2, Named( "Laser" ).Count );
        // 60 frames without J let those lasers go before the next count.
        Engine.Step( 60 );
        for ( int i = 0; i < 6; i++ ) {
            // Six of each goes past both caps, which stop at 3 lasers a shot and 0.05 s between
            // shots.
            Player.PlusOneBullet();
            Player.PlusFireRate();
        }
        // Three lasers a shot, every 0.05 s (3 frames, or 4 where the float sum falls short).
        Engine.Step( 30, KeyCode.J );
        // 30 frames with gaps of 3 or 4 frames give 8 to 10 shots of 3 lasers each.
        Assert.Equal( 0, Named( "Laser" ).Count % 3 );
        Assert.InRange( Named( "Laser" ).Count / 3, 8, 10 );
    }

    [Fact]
    public void BeamWidthIsTheChargeStepTruncatedUpToFiveAndKeptChargeDecays() {
        GameObject prefab = PlayQuiet();
        // One frame of K gives step 0, so scale 0 and a collider 0 wide; 200 frames pass the cap,
        // giving 5 and a width of 0.03 × 5 = 0.15.
        foreach ( (int frames, int step) in new[] { (1, 0), (200, 5) } ) {
            Engine.Step( frames, KeyCode.K );
            Engine.Step( 1 );
            GameObject beam = Named( "Beam" ).Last();
            Assert.Equal( step, beam.transform.localScale.x );
            Assert.Equal( 0.03 * step, beam.GetComponent<BoxCollider2D>().size.x, 0.001 );
        }
        // Charge kept through a hit, with K let go while invincible, decays 1 a frame afterwards.
        Engine.Step( 60, KeyCode.K );
        // The hit comes while K is still held, and K is let go in the first of the 180 frames,
        // inside the 3 s of invincibility.
        Spawn( prefab, V( 0, -3 ), V( 0, -5.3f ) );
        Engine.Step( 3, KeyCode.K );
        Engine.Step( 180 );
        Assert.Equal( 2, Animated( "BeamBall", "beamSize" ) );
        Engine.Step( 18 );
        Assert.Equal( 0, Animated( "BeamBall", "beamSize" ) );
    }

    /// <summary>
    /// Within 0.02, a little over one frame of 1/60 s. GetHashCode is constant so that two values
    /// equal within the tolerance never land in different hash buckets.
    /// </summary>
    class Near : IEqualityComparer<double> {
        public bool Equals( double a, double b ) => System.Math.Abs( a - b ) < 0.02;
        public int GetHashCode( double a ) => 0;
    }
}
