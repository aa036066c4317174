using UnityEngine;
using System.Collections;

public class X : MonoBehaviour {

    private SpriteRenderer renderer;

    // Start is called before the first frame update
    void Start() {
        renderer = GetComponent<SpriteRenderer>();
        StartCoroutine( Fade( 0.6f ) );
    }

    // Update is called once per frame
    void Update() {
    }

    IEnumerator Fade( float seconds ) {
        // Holds full opacity for 0.4 s, then fades over the given time: 0.4 + 0.6 = 1.0 s in
        // total.
        yield return new WaitForSeconds( 0.4f );
        // Ten steps from alpha 1.0 to 0.1, then destroy.
        for (float alpha = 10; alpha > 0; alpha--) {
            Color c = renderer.color;
            c.a = alpha * 0.1f;
            renderer.color = c;
            yield return new WaitForSeconds( seconds / 10 );
        }
        Destroy( gameObject );
    }

}
