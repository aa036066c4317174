using UnityEngine;

public class Laser : MonoBehaviour {

    [SerializeField]
    private float _speed = 11;

    // Start is called before the first frame update
    void Start() {

    }

    // Update is called once per frame
    void Update() {
        Move(); 
        CheckOutOfBounds();
    }

    void Move() {
        // Translate works in local space, so the laser travels straight up only while unrotated.
        transform.Translate( Vector3.up * _speed * Time.deltaTime );
    }

    void CheckOutOfBounds() {
        // 5.3 is the top spawn line used for enemies.
        if ( transform.position.y > 5.3 ) {
            Destroy( gameObject );
        }
    }

}
