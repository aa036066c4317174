/*
 * Controls the player ship: horizontal movement, laser volleys on J, a beam charged by holding K
 * and fired on release, and lives, score and upgrades. The laser cooldown _timeCanFire also gates
 * beam charging and decay. While invincible, neither shooting nor the beam runs. Enemies call
 * TakeDamage and AddScore, power-ups call PlusOneBullet and PlusFireRate, and score and game over
 * are passed to the UIManager component on _UIManager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Player : MonoBehaviour {

    [SerializeField]
    private float _speed = 6f;
    [SerializeField]
    private int _lives = 3;

    [SerializeField]
    private GameObject _laser;
    private Vector3 LASER_OFFSET_0 = new Vector3( 0, 0.53f, 0 );
    private Vector3 LASER_OFFSET_1 = new Vector3( -0.2f, 0.235f, 0 );
    private Vector3 LASER_OFFSET_2 = new Vector3( 0.2f, 0.235f, 0 );
    [SerializeField]
    private int _bullets = 1;
    [SerializeField]
    private float _fireDelay = 0.3f;
    private float _timeCanFire;

    [SerializeField]
    private GameObject _beam;
    [SerializeField]
    private float _beamChargeRate = 0.5f;
    [SerializeField]
    private float _beamDecayRate = 1f;
    private readonly float MAX_CHARGE = 60f;
    [SerializeField]
    private Animator _beamBallAnimator, _playerAnimator;

    private float charge;

    [SerializeField]
    private GameObject _whiteX;

    public bool invincible;

    [SerializeField]
    private GameObject _UIManager;
    private int _score;

    // Start is called before the first frame update
    void Start() {
        transform.position = new Vector3( 0, -4, 0 );
    }

    // Update is called once per frame
    void Update() {
        MoveLogic();
        // During invincibility the beam charge is frozen, since neither charging nor decay runs.
        if ( !invincible ) {
            ShootLogic();
            BeamLogic();
        }
    }

    void MoveLogic() {
        Vector3 direction = Input.GetAxisRaw( "Horizontal" ) * Vector3.right;
        transform.Translate( direction * _speed * Time.deltaTime );
    }

    void ShootLogic() {
        if ( Input.GetKey( KeyCode.J ) && Time.time >= _timeCanFire ) {
            // Only 1, 2 or 3 bullets fire; any other value fires nothing and leaves the cooldown
            // unchanged.
            switch ( _bullets ) {
                case 1:
                    Instantiate( _laser,
                        transform.position + LASER_OFFSET_0, Quaternion.identity );
                    _timeCanFire = Time.time + _fireDelay;
                    break;
                case 2:
                    Instantiate( _laser,
                        transform.position + LASER_OFFSET_1, Quaternion.identity );
                    Instantiate( _laser,
                        transform.position + LASER_OFFSET_2, Quaternion.identity );
                    _timeCanFire = Time.time + _fireDelay;
                    break;
                case 3:
                    Instantiate( _laser,
                        transform.position + LASER_OFFSET_0, Quaternion.identity );
                    Instantiate( _laser,
                        transform.position + LASER_OFFSET_1, Quaternion.identity );
                    Instantiate( _laser,
                        transform.position + LASER_OFFSET_2, Quaternion.identity );
                    _timeCanFire = Time.time + _fireDelay;
                    break;
            }

        }
    }

    void BeamLogic() {
        // Release is handled before this frame's charge step, so the beam uses the charge built up
        // to the previous frame and then resets it.
        if ( Input.GetKeyUp( KeyCode.K ) ) {
            // fire
            GameObject beam = Instantiate( _beam,
                new Vector3( transform.position.x, 0.7f, 0 ), Quaternion.identity );
            BoxCollider2D collider = beam.GetComponentInChildren<BoxCollider2D>();
            // Charge 0 to 60 maps to widths 0 to 5: charge 30 gives (30 / 60) * 5 = 2.5, cast to
            // 2, so scale x is 2 and collider width 0.06. Any charge under 12 gives width 0.
            int adjusted = (int)((charge / MAX_CHARGE) * 5);
            beam.transform.localScale = new Vector3( adjusted, 28.8f, 1 );
            collider.size = new Vector2( 0.03f * adjusted, 0.3f );
            

            charge = 0;
        }

        // Charge changes per frame, not per second, so at 0.5 a full 60 takes 120 frames. Until
        // the cooldown ends neither branch runs and the charge holds.
        if ( Input.GetKey( KeyCode.K ) && Time.time >= _timeCanFire ) {
            // charge
            charge = Mathf.Min( charge + _beamChargeRate, MAX_CHARGE );
        } else if ( Time.time >= _timeCanFire ) {
            // decay
            charge = Mathf.Max( 0, charge - _beamDecayRate );
        }

        // The cast comes before the integer division, so a charge of 35 becomes 35 / 12 = 2 and 60
        // becomes 5.
        int adjusted_charge = (int)charge / 12;
        _beamBallAnimator.SetInteger( "beamSize", adjusted_charge );
    }

    public void TakeDamage() {
        if ( !invincible ) {
            // Removes the heart named after the current life count, looked up in the scene as
            // Heart_1 to Heart_3.
            switch ( _lives ) {
                case 3:
                    Destroy( GameObject.Find( "Heart_3" ) );
                    break;
                case 2:
                    Destroy( GameObject.Find( "Heart_2" ) );
                    break;
                case 1:
                    Destroy( GameObject.Find( "Heart_1" ) );
                    break;
            }
            _lives--;
            // Destroy takes effect after the current frame, so GameOver below is still reached.
            if ( _lives == 0 ) {
                Instantiate( _whiteX, transform.position, Quaternion.identity );
                Destroy( this.gameObject );
                _UIManager.GetComponent<UIManager>().GameOver();
            } else {
                StartCoroutine( Invincibility( 3 ) );
            }
        }
    }

    IEnumerator Invincibility( float seconds ) {
        invincible = true;
        _playerAnimator.SetBool( "Invincible", invincible );
        yield return new WaitForSeconds( seconds );
        invincible = false;
        _playerAnimator.SetBool( "Invincible", invincible );
    }

    public void AddScore( int points ) {
        _score += points;
        _UIManager.GetComponent<UIManager>().UpdateScore( _score );
    }

    public void PlusOneBullet() {
        // Capped at 3, the largest volley ShootLogic handles.
        _bullets = Mathf.Min( 3, _bullets + 1 );
        Debug.Log( "bullets: " + _bullets );
    }

    public void PlusFireRate() {
        // Each pickup cuts the delay by 0.05 down to a floor of 0.05, so from 0.3 about five
        // pickups reach the floor.
        _fireDelay = Mathf.Max( 0.05f, _fireDelay - 0.05f );
    }
}
