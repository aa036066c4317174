// The start: does the engine host's part. Registers the scenes, loads the menu (build index 0) and
// plays from an input script on standard input, printing the screen as text after each command:
//   N [KEY ...]   runs N frames holding those keys (KeyCode names, e.g. "60 RightArrow J")
//   click NAME    clicks the Button of the active object NAME
// Blank lines and lines starting with # are skipped.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

Scenes.Register();
Engine.Load( 0 );
string line;
while ( !Engine.quit && ( line = System.Console.ReadLine() ) != null ) {
    string[] words = line.Split( ' ', System.StringSplitOptions.RemoveEmptyEntries );
    if ( words.Length == 0 || words[0].StartsWith( "#" ) ) {
        continue;
    }
    System.Console.WriteLine( "> " + line.Trim() );
    if ( words[0] == "click" ) {
        if ( !Engine.Click( words[1] ) ) {
            System.Console.WriteLine( "there is no active button " + words[1] );
        }
    } else {
        Engine.Step( int.Parse( words[0] ), words.Skip( 1 ).Select( System.Enum.Parse<KeyCode> ).ToArray() );
    }
    PrintScreen();
}
System.Console.WriteLine( Engine.quit ? "The game quit." : "End of input." );

static void PrintScreen() {
    System.Console.WriteLine( $"t = {Time.time:0.00} s" );
    foreach ( GameObject o in Engine.objects.Where( o => o.activeSelf ) ) {
        string shown = $"  {o.name} ({o.transform.position.x:0.00}, {o.transform.position.y:0.00})";
        Text text = o.GetComponent<Text>();
        if ( text != null ) {
            shown += $" \"{text.text}\"";
        }
        Animator animator = o.GetComponent<Animator>();
        if ( animator != null ) {
            shown += string.Concat( animator.parameters.Select( p => $" {p.Key}={p.Value}" ) );
        }
        System.Console.WriteLine( shown );
    }
}
