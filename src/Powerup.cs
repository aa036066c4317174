using UnityEngine;

public class Powerup : MonoBehaviour {

    [SerializeField]
    private float _speed = 3;

    // Start is called before the first frame update
    void Start() {

    }

    // Update is called once per frame
    void Update() {
        transform.Translate( Vector3.down * _speed * Time.deltaTime );
        // A missed power-up is removed at -5.3, the bottom exit line that enemies leave by.
        if ( transform.position.y < -5.3 ) {
            Destroy( gameObject );
        }
    }

    private void OnTriggerEnter2D( Collider2D other ) {
        if ( other.tag == "Player" ) {
            Player p = other.GetComponent<Player>();
            // The effect comes from this pickup's own tag. Unknown tags are consumed with no
            // effect.
            switch ( tag ) {
                case "PlusOneBullet":
                    p.PlusOneBullet();
                    break;
                case "PlusFireRate":
                    p.PlusFireRate();
                    break;
            }

            Destroy( this.gameObject );

        }
    }
}
