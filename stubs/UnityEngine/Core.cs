// Stand-in for the game engine's core module (UnityEngine): objects, components and the engine
// services that the scripts in src/ call, written from those callers. The frame loop is in Engine.cs.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {

    [System.AttributeUsage( System.AttributeTargets.Field )]
    public class SerializeField : System.Attribute {
    }

    public class Object {

        public static GameObject Instantiate( GameObject original ) {
            return Instantiate( original, original.transform.position, Quaternion.identity );
        }

        // Rotation is not kept: the scripts only ever pass Quaternion.identity.
        public static GameObject Instantiate( GameObject original, Vector3 position, Quaternion rotation ) {
            // The clone keeps the original's name here, whereas Unity appends "(Clone)" to it.
            GameObject clone = new GameObject( original.name ) { tag = original.tag };
            clone.transform.position = position;
            clone.transform.localScale = original.transform.localScale;
            foreach ( Component c in original.components ) {
                clone.components.Add( c.CloneTo( clone ) );
            }
            Engine.objects.Add( clone );
            return clone;
        }

        // The object goes at the end of the frame.
        public static void Destroy( GameObject obj ) {
            if ( obj != null ) {
                Engine.destroyed.Add( obj );
            }
        }
    }

    public class GameObject : Object {
        public string name;
        public string tag = "Untagged";
        public bool activeSelf = true;
        public readonly Transform transform = new Transform();
        public readonly List<Component> components = new List<Component>();
        internal bool started;

        public GameObject( string name ) {
            this.name = name;
        }

        /// <summary>
        /// Only the flag changes here; Unity also calls OnEnable or OnDisable on the object's
        /// scripts.
        /// </summary>
        public void SetActive( bool value ) {
            activeSelf = value;
        }

        /// <summary>
        /// Unity calls Awake on a new component of an active object at once; here the component is
        /// only added.
        /// </summary>
        public T AddComponent<T>() where T : Component, new() {
            T c = new T { gameObject = this };
            components.Add( c );
            return c;
        }

        public T GetComponent<T>() where T : Component {
            foreach ( Component c in components ) {
                if ( c is T found ) {
                    return found;
                }
            }
            return null;
        }

        // Objects have no children here, so this looks at the object itself.
        public T GetComponentInChildren<T>() where T : Component {
            return GetComponent<T>();
        }

        public static GameObject Find( string name ) {
            return Engine.objects.Find( o => o.activeSelf && o.name == name );
        }
    }

    public class Component : Object {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;

        public T GetComponent<T>() where T : Component {
            return gameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>() where T : Component {
            return gameObject.GetComponentInChildren<T>();
        }

        // A copy with the same field values, as the engine's Instantiate gives.
        internal Component CloneTo( GameObject owner ) {
            Component c = (Component)MemberwiseClone();
            c.gameObject = owner;
            return c;
        }
    }

    public class MonoBehaviour : Component {

        public void StartCoroutine( IEnumerator routine ) {
            Engine.StartCoroutine( gameObject, routine );
        }
    }

    public class Transform {
        public Vector3 position;
        public Vector3 localScale = new Vector3( 1, 1, 1 );

        /// <summary>
        /// The vector is added to the world position as it is, whereas Unity's Translate moves
        /// along the object's own axes by default.
        /// </summary>
        public void Translate( Vector3 translation ) {
            position += translation;
        }
    }

    public class SpriteRenderer : Component {
        public Color color = new Color( 1, 1, 1, 1 );
    }

    public class Animator : Component {
        public readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        /// <summary>
        /// Any name is stored here, whereas Unity only logs a warning for a parameter that the
        /// controller does not define.
        /// </summary>
        public void SetInteger( string name, int value ) {
            parameters[name] = value;
        }

        public void SetBool( string name, bool value ) {
            parameters[name] = value;
        }
    }

    public class Collider2D : Component {
    }

    public class BoxCollider2D : Collider2D {
        public Vector2 size = new Vector2( 1, 1 );
    }

    public class WaitForSeconds {
        public readonly float seconds;

        public WaitForSeconds( float seconds ) {
            this.seconds = seconds;
        }
    }

    public enum KeyCode { A, D, J, K, LeftArrow, RightArrow }

    public static class Input {
        static HashSet<KeyCode> held = new HashSet<KeyCode>(), before = new HashSet<KeyCode>();

        internal static void Hold( KeyCode[] keys ) {
            before = held;
            held = new HashSet<KeyCode>( keys );
        }

        public static bool GetKey( KeyCode key ) {
            return held.Contains( key );
        }

        public static bool GetKeyUp( KeyCode key ) {
            return before.Contains( key ) && !held.Contains( key );
        }

        // "Horizontal" is the only axis the scripts read.
        public static float GetAxisRaw( string axisName ) {
            // The axis name is ignored here; Unity throws for an axis that is not set up in its
            // input manager.
            float value = 0;
            if ( GetKey( KeyCode.LeftArrow ) || GetKey( KeyCode.A ) ) { value -= 1; }
            if ( GetKey( KeyCode.RightArrow ) || GetKey( KeyCode.D ) ) { value += 1; }
            return value;
        }
    }

    public static class Time {
        public static float time;
        /// <summary>
        /// Fixed at one sixtieth of a second, whereas Unity's deltaTime is the measured length of
        /// the last frame.
        /// </summary>
        public static readonly float deltaTime = 1f / 60;
    }

    public static class Random {
        static readonly System.Random random = new System.Random();

        public static int Range( int min, int max ) {
            return random.Next( min, max );
        }

        // Both ends included.
        public static float Range( float min, float max ) {
            return min + ( max - min ) * ( random.Next( ( 1 << 24 ) + 1 ) / (float)( 1 << 24 ) );
        }
    }

    public static class Mathf {
        public const float Deg2Rad = (float)( System.Math.PI / 180 );

        public static float Min( float a, float b ) { return a < b ? a : b; }
        public static int Min( int a, int b ) { return a < b ? a : b; }
        public static float Max( float a, float b ) { return a > b ? a : b; }
    }

    public static class Debug {
        public static void Log( object message ) {
            System.Console.WriteLine( message );
        }
    }

    public static class Application {
        public static void Quit() {
            Engine.quit = true;
        }
    }
}
