using UnityEngine;
using System.Collections;

public class Beam : MonoBehaviour {

    private SpriteRenderer renderer;

    // Start is called before the first frame update
    void Start() {
        renderer = GetComponent<SpriteRenderer>();
        // The beam holds full opacity for 0.3 s, then fades over 0.3 s, so it is gone after about
        // 0.6 s.
        StartCoroutine( Fade( 0.3f ) );
    }

    // Update is called once per frame
    void Update() {
    }

    /// <summary>
    /// The opening hold is fixed at 0.3 s. Only the fade length comes from seconds.
    /// </summary>
    IEnumerator Fade( float seconds ) {
        yield return new WaitForSeconds( 0.3f );
        // Alpha steps 1.0, 0.9 … 0.1 over ten equal waits. The object is destroyed before alpha
        // reaches zero.
        for ( float alpha = 10; alpha > 0; alpha-- ) {
            Color c = renderer.color;
            c.a = alpha * 0.1f;
            renderer.color = c;
            yield return new WaitForSeconds( seconds / 10 );
        }
        Destroy( gameObject );
    }

}
