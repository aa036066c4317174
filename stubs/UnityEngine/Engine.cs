// Stand-in for the game engine's host loop: runs frames at a fixed 1/60 s (Start, 2D triggers,
// Update, coroutines, then destroys and scene loads), and gives the start and the tests the host's
// side: register and load scenes, hold keys, click buttons, tell whether the game quit.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UnityEngine {

    public static class Engine {
        public static readonly List<System.Action> scenes = new List<System.Action>();  // build order
        public static readonly List<GameObject> objects = new List<GameObject>();        // the active scene's
        public static bool quit;
        internal static readonly HashSet<GameObject> destroyed = new HashSet<GameObject>();
        static readonly List<Routine> routines = new List<Routine>();
        static HashSet<(GameObject, GameObject)> touching = new HashSet<(GameObject, GameObject)>();
        static int frame;

        class Routine {
            public GameObject owner;
            public IEnumerator body;
            public float wake;
        }

        public static void Load( int buildIndex ) {
            objects.Clear();
            destroyed.Clear();
            routines.Clear();
            touching.Clear();
            SceneManager.active = buildIndex;
            scenes[buildIndex]();
        }

        public static void Step( int frames, params KeyCode[] keys ) {
            for ( int i = 0; i < frames && !quit; i++ ) {
                Input.Hold( keys );
                Time.time = ++frame * Time.deltaTime;
                foreach ( GameObject o in objects.ToArray() ) {
                    if ( !o.started && o.activeSelf ) {
                        o.started = true;
                        Call( o, "Start" );
                    }
                }
                Triggers();
                foreach ( GameObject o in objects.ToArray() ) {
                    if ( o.started && o.activeSelf ) {
                        Call( o, "Update" );
                    }
                }
                foreach ( Routine r in routines.ToArray() ) {
                    if ( Time.time >= r.wake - 1e-4f ) {
                        Advance( r );
                    }
                }
                objects.RemoveAll( destroyed.Contains );
                routines.RemoveAll( r => destroyed.Contains( r.owner ) );
                destroyed.Clear();
                if ( SceneManager.pending >= 0 ) {
                    Load( SceneManager.pending );
                    SceneManager.pending = -1;
                }
            }
        }

        // Clicks the Button of the active object with that name; false when there is none.
        public static bool Click( string name ) {
            Button button = GameObject.Find( name )?.GetComponent<Button>();
            if ( button != null ) {
                Guard( () => button.onClick() );
            }
            return button != null;
        }

        // Runs the body at once up to its first yield; a WaitForSeconds resumes it that much later.
        internal static void StartCoroutine( GameObject owner, IEnumerator body ) {
            Routine r = new Routine { owner = owner, body = body };
            routines.Add( r );
            Advance( r );
        }

        static void Advance( Routine r ) {
            bool more = false;
            Guard( () => more = r.body.MoveNext() );
            if ( more ) {
                r.wake = Time.time + ( r.body.Current is WaitForSeconds w ? w.seconds : 0 );
            } else {
                routines.Remove( r );
            }
        }

        // OnTriggerEnter2D goes to both sides of each pair of boxes that begins to overlap.
        static void Triggers() {
            List<GameObject> boxes = objects.FindAll(
                o => o.started && o.activeSelf && o.GetComponent<BoxCollider2D>() != null );
            HashSet<(GameObject, GameObject)> now = new HashSet<(GameObject, GameObject)>();
            for ( int i = 0; i < boxes.Count; i++ ) {
                for ( int j = i + 1; j < boxes.Count; j++ ) {
                    GameObject a = boxes[i], b = boxes[j];
                    if ( Overlap( a, b ) && now.Add( (a, b) ) && !touching.Contains( (a, b) ) ) {
                        Call( a, "OnTriggerEnter2D", b.GetComponent<BoxCollider2D>() );
                        Call( b, "OnTriggerEnter2D", a.GetComponent<BoxCollider2D>() );
                    }
                }
            }
            touching = now;
        }

        // Boxes are the collider's size times the object's scale, centred on its position.
        static bool Overlap( GameObject a, GameObject b ) {
            Vector2 sa = a.GetComponent<BoxCollider2D>().size, sb = b.GetComponent<BoxCollider2D>().size;
            Vector3 pa = a.transform.position, pb = b.transform.position;
            Vector3 ka = a.transform.localScale, kb = b.transform.localScale;
            return System.Math.Abs( pa.x - pb.x ) * 2 < System.Math.Abs( sa.x * ka.x ) + System.Math.Abs( sb.x * kb.x )
                && System.Math.Abs( pa.y - pb.y ) * 2 < System.Math.Abs( sa.y * ka.y ) + System.Math.Abs( sb.y * kb.y );
        }

        // Calls the method of that name, public or private, on each component that defines it.
        static void Call( GameObject o, string method, params object[] args ) {
            foreach ( Component c in o.components.ToArray() ) {
                MethodInfo m = c.GetType().GetMethod( method,
                    BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic );
                if ( m != null ) {
                    Guard( () => m.Invoke( c, args ) );
                }
            }
        }

        // A script's exception is printed and the frame goes on.
        static void Guard( System.Action call ) {
            try {
                call();
            } catch ( System.Exception e ) {
                System.Exception inner = e is TargetInvocationException t ? t.InnerException : e;
                System.Console.WriteLine( inner.GetType().Name + ": " + inner.Message );
            }
        }
    }
}
