// Stand-in for the game engine's math types (UnityEngine): vectors, rotation and colour, with the
// operations that the scripts in src/ call.
namespace UnityEngine {

    public struct Vector3 {
        public float x, y, z;

        public static readonly Vector3 up = new Vector3( 0, 1, 0 ), down = new Vector3( 0, -1, 0 );
        public static readonly Vector3 right = new Vector3( 1, 0, 0 ), forward = new Vector3( 0, 0, 1 );

        public Vector3( float x, float y, float z ) {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public float magnitude => (float)System.Math.Sqrt( x * x + y * y + z * z );

        public static Vector3 operator +( Vector3 a, Vector3 b ) { return new Vector3( a.x + b.x, a.y + b.y, a.z + b.z ); }
        public static Vector3 operator -( Vector3 a, Vector3 b ) { return new Vector3( a.x - b.x, a.y - b.y, a.z - b.z ); }
        public static Vector3 operator *( Vector3 a, float d ) { return new Vector3( a.x * d, a.y * d, a.z * d ); }
        public static Vector3 operator *( float d, Vector3 a ) { return a * d; }
        public static Vector3 operator /( Vector3 a, float d ) { return new Vector3( a.x / d, a.y / d, a.z / d ); }

        public static Vector3 Normalize( Vector3 value ) {
            float length = value.magnitude;
            return length > 1e-5f ? value / length : new Vector3( 0, 0, 0 );
        }

        public static Vector3 Cross( Vector3 a, Vector3 b ) {
            return new Vector3( a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x );
        }

        // Turns current toward target by at most maxRadiansDelta, in the plane of the two, and moves
        // its length toward the target's by at most maxMagnitudeDelta.
        public static Vector3 RotateTowards( Vector3 current, Vector3 target, float maxRadiansDelta,
            float maxMagnitudeDelta ) {
            float from = current.magnitude;
            float length = from + System.Math.Clamp( target.magnitude - from, -maxMagnitudeDelta, maxMagnitudeDelta );
            Vector3 u = Normalize( current ), t = Normalize( target );
            float cos = u.x * t.x + u.y * t.y + u.z * t.z;
            if ( System.Math.Acos( System.Math.Clamp( cos, -1, 1 ) ) <= maxRadiansDelta ) {
                return t * length;
            }
            Vector3 across = Normalize( t - u * cos );
            return ( u * (float)System.Math.Cos( maxRadiansDelta )
                + across * (float)System.Math.Sin( maxRadiansDelta ) ) * length;
        }
    }

    public struct Vector2 {
        public float x, y;

        public Vector2( float x, float y ) {
            this.x = x;
            this.y = y;
        }
    }

    public struct Quaternion {
        /// <summary>
        /// Holds no components here, whereas Unity's identity is the quaternion (0, 0, 0, 1).
        /// </summary>
        public static readonly Quaternion identity = new Quaternion();
    }

    public struct Color {
        public float r, g, b, a;

        public Color( float r, float g, float b, float a ) {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }
}
