// Stand-in for the scene and prefab files that the engine would load: registers the Menu (build
// index 0) and Game (1) scenes, and on loading one builds its objects and sets the [SerializeField]
// fields that the scripts read. No art: plain boxes in world units.
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes {

    public static void Register() {
        Engine.scenes.Clear();
        Engine.scenes.Add( Menu );
        Engine.scenes.Add( Game );
    }

    static void Menu() {
        GameObject start = Make( "StartButton", true );
        start.AddComponent<Button>().onClick = start.AddComponent<MainMenu>().StartGame;
        QuitButton();
    }

    static void Game() {
        // Prefabs: not in the scene until instantiated.
        GameObject laser = Box( Make( "Laser", false, "Laser" ), 0.1f, 0.5f );
        laser.AddComponent<Laser>();
        GameObject beam = Make( "Beam", false, "Laser" );
        beam.AddComponent<SpriteRenderer>();
        Box( beam, 0, 0 ).AddComponent<Beam>();
        GameObject x = Explosion( "X" ), whiteX = Explosion( "WhiteX" );
        GameObject plusOneBullet = Powerup( "PlusOneBullet" ), plusFireRate = Powerup( "PlusFireRate" );

        GameObject canvas = Make( "Canvas", true );
        UIManager ui = canvas.AddComponent<UIManager>();
        Set( ui, "_scoreBox", Make( "Score", true ).AddComponent<Text>() );
        Text gameOver = Make( "GameOver", true ).AddComponent<Text>();
        gameOver.text = "GAME OVER";
        Set( ui, "_gameOver", gameOver );
        Set( ui, "_quitButton", QuitButton().GetComponent<Button>() );

        GameObject player = Box( Make( "Player", true, "Player" ), 1, 1 );
        Set( player.AddComponent<Player>(), "_playerAnimator", player.AddComponent<Animator>() );
        Player p = player.GetComponent<Player>();
        Set( p, "_laser", laser );
        Set( p, "_beam", beam );
        Set( p, "_beamBallAnimator", Make( "BeamBall", true ).AddComponent<Animator>() );
        Set( p, "_whiteX", whiteX );
        Set( p, "_UIManager", canvas );
        for ( int i = 1; i <= 3; i++ ) {
            Make( "Heart_" + i, true );
        }

        SpawnManager spawner = Make( "SpawnManager", true ).AddComponent<SpawnManager>();
        for ( int i = 0; i < 6; i++ ) {
            Enemy enemy = Box( Make( "Enemy", false, "Enemy" ), 1, 1 ).AddComponent<Enemy>();
            Set( enemy, "_x", x );
            Set( enemy, "_points", 10 * ( i + 1 ) );
            Set( enemy, "_powerup0", plusOneBullet );
            Set( enemy, "_powerup1", plusFireRate );
            Set( spawner, "_enemy" + i, enemy.gameObject );
        }
    }

    static GameObject QuitButton() {
        GameObject quit = Make( "QuitButton", true );
        quit.AddComponent<Button>().onClick = quit.AddComponent<QuitGame>().Quit;
        return quit;
    }

    static GameObject Explosion( string name ) {
        GameObject x = Make( name, false );
        x.AddComponent<SpriteRenderer>();
        x.AddComponent<X>();
        return x;
    }

    static GameObject Powerup( string name ) {
        GameObject powerup = Box( Make( name, false, name ), 1, 1 );
        powerup.AddComponent<Powerup>();
        return powerup;
    }

    static GameObject Make( string name, bool inScene, string tag = "Untagged" ) {
        GameObject o = new GameObject( name ) { tag = tag };
        if ( inScene ) {
            Engine.objects.Add( o );
        }
        return o;
    }

    static GameObject Box( GameObject o, float width, float height ) {
        o.AddComponent<BoxCollider2D>().size = new Vector2( width, height );
        return o;
    }

    static void Set( Component c, string field, object value ) {
        c.GetType().GetField( field, BindingFlags.Instance | BindingFlags.NonPublic ).SetValue( c, value );
    }
}
