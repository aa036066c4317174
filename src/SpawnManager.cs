/*
 * Spawns enemy waves from Start through two endless coroutines running side by side: one sends
 * lines of six enemies, the other triangular formations. Each coroutine waits a little less after
 * every wave, down to a floor. A wave picks a random enemy prefab, a start point on the line above
 * the screen and waypoints drawn from lower bands. Enemies receive start and tour before their own
 * Start runs, then steer through the waypoints themselves.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpawnManager : MonoBehaviour {

    [SerializeField]
    private GameObject _enemy0, _enemy1, _enemy2, _enemy3, _enemy4, _enemy5;

    /// <summary>
    /// Bands with equal low and high y are lines: START runs along y 5.3 and END along y -5.3, the
    /// height below which Enemy destroys itself.
    /// </summary>
    Region START_REGION = new Region( -10.0f, 10.0f, 5.3f, 5.3f );
    Region HIGH_REGION = new Region( -7.0f, 7.0f, 0.0f, 4.0f );
    Region MID_REGION = new Region( -7.0f, 7.0f, -1.0f, 2.5f );
    Region LOW_REGION = new Region( -5.0f, 5.0f, -2.0f, 0.0f );
    Region END_REGION = new Region( -8.5f, 8.5f, -5.3f, -5.3f );

    // Start is called before the first frame update
    void Start() {
        StartCoroutine( DeployLinearFleets( 0.5f ) );
        StartCoroutine(DeployTriangularFleets(0.5f));
    }

    IEnumerator DeployLinearFleets( float rate ) {
        float s = 4;
        while ( true ) {
            GameObject enemy = RandomEnemy( 0, 6 );
            StartCoroutine( LinearFleet( enemy, 6 ) );
            // With rate 0.5 the waits are 3.5, 3, 2.5, then 2 from then on; the triangular loop
            // goes 4.5, 4, 3.5, 3, then stays at 2.5.
            s = Mathf.Max( 2, s - rate );
            yield return new WaitForSeconds( s );
        }
    }

    IEnumerator DeployTriangularFleets( float rate ) {
        float s = 5;
        while ( true ) {
            GameObject enemy = RandomEnemy( 0, 6 );
            // Integer Random.Range excludes its maximum, so rows is 2 to 5 and tourSize 1 to 3.
            int rows = Random.Range( 2, 6 );
            int tourSize = Random.Range( 1, 4 );
            float backSeparation = 0.8f;
            float sideSeparation = 0.6f;
            SpawnTriangularFleet( enemy, rows, tourSize, backSeparation, sideSeparation );
            s = Mathf.Max( 2.5f, s - rate );
            yield return new WaitForSeconds( s );
        }
    }

    IEnumerator DeployLinearFleetsConstantly() {
        while ( true ) {
            GameObject enemy = RandomEnemy( 0, 6 );
            StartCoroutine( LinearFleet( enemy, 6 ) );
            yield return new WaitForSeconds( 3 );
        }
    }

    IEnumerator LinearFleet( GameObject e, int size ) {
        Vector3 start = RandomVector3( START_REGION );
        // All enemies of a line share one start and one tour array, and the 0.3 second gap strings
        // them out along the same path.
        Vector3[] tour = { RandomVector3( END_REGION ) };
        for ( int i = 0; i < size; i++ ) {
            Enemy spawned = Instantiate( e ).GetComponent<Enemy>();
            spawned.start = start;
            spawned.tour = tour;
            yield return new WaitForSeconds( 0.3f );
        }
    }

    IEnumerator DeployTriangularFleetsConstantly() {
        while ( true ) {
            GameObject enemy = RandomEnemy( 0, 6 );
            int rows = Random.Range( 2, 6 );
            int tourSize = Random.Range( 1, 4 );
            float backSeparation = 0.8f;
            float sideSeparation = 0.6f;
            SpawnTriangularFleet( enemy, rows, tourSize, backSeparation, sideSeparation );
            yield return new WaitForSeconds( 2 );
        }
    }

    IEnumerator DeploySingles() {
        while ( true ) {
            int choice = Random.Range( 0, 6 );
            SpawnSingle( choice );
            yield return new WaitForSeconds( 3 );
        }
    }

    /// <summary>
    /// Only choices 0 and 1 spawn anything: one heads straight to the end line, the other passes a
    /// MID waypoint first.
    /// </summary>
    void SpawnSingle( int i ) {
        switch ( i ) {
            case 0:
                Enemy enemy0 = Instantiate( _enemy0 ).GetComponent<Enemy>();
                enemy0.start = RandomVector3( START_REGION );
                enemy0.tour = RandomTour( 1 );
                break;
            case 1:
                Enemy enemy1 = Instantiate( _enemy1 ).GetComponent<Enemy>();
                enemy1.start = RandomVector3( START_REGION );
                enemy1.tour = RandomTour( 2 );
                break;
        }
    }

    void SpawnTriangularFleet( GameObject enemy, int rows, int tourSize,
        float backSeparation, float sideSeparation ) {

        Vector3 front = RandomVector3( START_REGION );
        Vector3[] frontTour = RandomTour( tourSize );

        Vector3 lastTour = frontTour[frontTour.Length - 1];
        // behind points from the last waypoint back to the start. Crossing forward with it turns
        // it 90 degrees in the XY plane, so behind (0, 1, 0) gives right (-1, 0, 0).
        Vector3 behind = Vector3.Normalize( front - lastTour );
        Vector3 right = Vector3.Normalize( Vector3.Cross( Vector3.forward, behind ) );

        for ( int row = 0; row < rows; row++ ) {
            Vector3 rowSeparator = behind * backSeparation * row;
            // Enemies sit at ((row - 1) / 2 - col) * sideSeparation along right. With 0.6 that is
            // -0.3 for row 0, 0 and -0.6 for row 1, and 0.3, -0.3 and -0.9 for row 2.
            Vector3 centerOffset = right * sideSeparation * (row - 1) / 2;
            Vector3 center = front + rowSeparator + centerOffset;

            for ( int col = 0; col < row + 1; col++ ) {
                Vector3 colSeparator = right * sideSeparation * col;
                Vector3 start = center - colSeparator;
                // Each enemy gets its own copy of the front tour shifted by its offset, so the
                // formation keeps its shape along the path.
                Vector3 moveBy = start - front;
                Vector3[] tour = new Vector3[tourSize];
                for ( int k = 0; k < tourSize; k++ ) {
                    tour[k] = frontTour[k] + moveBy;
                }

                // spawn enemy with params
                Enemy spawned = Instantiate( enemy, start, Quaternion.identity ).GetComponent<Enemy>();
                spawned.start = start;
                spawned.tour = tour;
            }
        }
    }

    // Update is called once per frame
    void Update() {

    }

    private Vector3 RandomVector3( Region region ) {
        return new Vector3(
            Random.Range( region.lowX, region.highX ),
            Random.Range( region.lowY, region.highY ),
            0 );
    }

    private Vector3[] RandomTour( int size ) {
        Vector3[] tour = new Vector3[size];
        // The last waypoint is always on the END line. Larger tours fill earlier slots from the
        // HIGH, MID and LOW bands in that order.
        tour[size - 1] = RandomVector3( END_REGION );
        if ( size == 2 ) {
            tour[0] = RandomVector3( MID_REGION );
        } else if ( size == 3 ) {
            tour[0] = RandomVector3( HIGH_REGION );
            tour[1] = RandomVector3( LOW_REGION );
        } else if ( size == 4 ) {
            tour[0] = RandomVector3( HIGH_REGION );
            tour[1] = RandomVector3( MID_REGION );
            tour[2] = RandomVector3( LOW_REGION );
        }
        return tour;
    }

    private GameObject RandomEnemy( int min, int max ) {
        // With (0, 6) each of the six prefabs is equally likely; any other result returns null.
        switch ( Random.Range( min, max ) ) {
            case 0:
                return _enemy0;
            case 1:
                return _enemy1;
            case 2:
                return _enemy2;
            case 3:
                return _enemy3;
            case 4:
                return _enemy4;
            case 5:
                return _enemy5;
        }
        return null;
    }
}

/// <summary>
/// Bounds from which RandomVector3 draws x and y with float Random.Range.
/// </summary>
class Region {
    public float lowX, highX, lowY, highY;

    public Region( float lowX, float highX, float lowY, float highY ) {
        this.lowX = lowX;
        this.highX = highX;
        this.lowY = lowY;
        this.highY = highY;
    }
}
