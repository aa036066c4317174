using UnityEngine;

/// <summary>
/// Flies from start through each tour waypoint in order, turning gradually. Dies on a laser hit or
/// on touching the player.
/// </summary>
public class Enemy : MonoBehaviour {

    [SerializeField]
    private float _speed = 5;
    [SerializeField]
    private float _turnSpeed = 0.5f;
    [SerializeField]
    private GameObject _x;  // explosion

    [SerializeField]
    private int _points;


    /// <summary>
    /// The spawner sets start and tour before the first frame. Start reads tour[0], so tour must
    /// hold at least one point.
    /// </summary>
    public Vector3 start;
    public Vector3[] tour;

    Region START_REGION = new Region( -8.5f, 8.5f, 5.3f, 5.3f );
    Region HIGH_REGION = new Region( -7.0f, 7.0f, 0.0f, 4.0f );
    Region MID_REGION = new Region( -7.0f, 7.0f, -1.0f, 2.5f );
    Region LOW_REGION = new Region( -5.0f, 5.0f, -2.0f, 0.0f );
    Region END_REGION = new Region( -8.5f, 8.5f, -5.3f, -5.3f );

    private Vector3 direction;
    private int tourCounter;

    [SerializeField]
    private GameObject _powerup0, _powerup1;

    // Start is called before the first frame update
    void Start() {
        transform.position = start;
        // The opening heading points at the first waypoint. It is not normalized here because Tour
        // normalizes it every frame.
        direction = (tour[0] - start);    // aim
    }

    // Update is called once per frame
    void Update() {
        Tour();
        CheckOutOfBounds();
    }

    /// <summary>
    /// A waypoint counts as passed once the enemy drops below its y, so tours must run downward.
    /// </summary>
    void Tour() {
        Vector3 target = tour[tourCounter];

        // next part of tour
        if ( transform.position.y < target.y ) {
            if ( tourCounter + 1 == tour.Length ) { // last one
                // Past the final waypoint, the target is a point far along the current heading, so
                // the enemy keeps flying straight.
                target = transform.position + direction * 100; // go straight from current position
            } else {
                target = tour[++tourCounter];
            }
        }

        Vector3 newDirection = target - transform.position;
        // update direction and normalize
        direction = Vector3.RotateTowards( direction, newDirection, 
            Mathf.Deg2Rad * _turnSpeed, 0 );
        direction = Vector3.Normalize( direction );

        // Move
        transform.Translate( direction * _speed * Time.deltaTime );
    }

    private void OnTriggerEnter2D(Collider2D other) {
        if ( other.tag == "Laser" ) {
            Destroy( other.gameObject );    // laser destroyed
            Die();
            // Finds the player by object name, so the player object must be called "Player".
            // After game over it is gone and the points go nowhere.
            GameObject.Find( "Player" )?.GetComponent<Player>().AddScore( _points );
        } else if ( other.tag == "Player" ) {
            Player p = other.GetComponent<Player>();
            // Contact with an invincible player leaves the enemy alive. Otherwise both take the
            // hit.
            if ( !p.invincible ) { Die(); }
            p.TakeDamage();
        }
    }

    private void Die() {
        Destroy( gameObject );                                          // enemy destroyed
        Instantiate( _x, transform.position, Quaternion.identity ); // add explosion
        // Drop odds: _powerup0 1 in 20; otherwise _powerup1 1 in 8, about 11.9% overall.
        if ( Random.Range( 0, 20 ) == 0 ) {
            Instantiate( _powerup0, transform.position, Quaternion.identity );
        } else if ( Random.Range( 0, 8 ) == 1 ) {
            Instantiate( _powerup1, transform.position, Quaternion.identity );
        }
    }

    private void CheckOutOfBounds() {
        // -5.3 matches the y of END_REGION, the bottom exit line.
        if ( transform.position.y < -5.3 ) {
            Destroy( gameObject );
        }
    }

    /// <summary>
    /// Random.Range on floats includes both ends. A region with equal bounds gives a fixed
    /// coordinate.
    /// </summary>
    private Vector3 RandomVector3( Region region ) {
        return new Vector3(
            Random.Range( region.lowX, region.highX ),
            Random.Range( region.lowY, region.highY ),
            0 );
    }

    private Vector3[] RandomTour( int size ) {
        Vector3[] tour = new Vector3[size];
        tour[size-1] = RandomVector3( END_REGION );
        if ( size == 2 ) {
            tour[0] = RandomVector3( MID_REGION );
        } else if ( size == 3 ) {
            tour[0] = RandomVector3( HIGH_REGION );
            tour[1] = RandomVector3( LOW_REGION );
        }
        return tour;
    }

}
