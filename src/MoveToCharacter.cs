/*
 * Pulls a pickup toward a character. Each frame it makes the rigidbody kinematic and eases the
 * pickup toward a point one unit in front of the character, until the PickupItem reports that it
 * was picked up. If the character is tagged Vacuum, a vacuum sound plays once.
 */
using UnityEngine;

public class MoveToCharacter : MonoBehaviour {
    public Transform character;
    public PickupItem pickupItem;
    public PlaySound sfx;
    public Animation anim;
    public Vector3 startVelocity=Vector3.zero;
    
    protected Transform transform;
    protected Rigidbody rigidbody;
    private float t=0;
    private bool playing=false;
    private GameObject characterGo;

    private void Awake() {
        transform = gameObject.transform;
        rigidbody = gameObject.rigidbody;
        if(pickupItem==null) {
            pickupItem = GetComponent<PickupItem>();
        }
        if(sfx==null) {
            sfx = GetComponentInChildren<PlaySound>();
        }
        if(anim==null) {
            anim=animation;
        }
    }

    private void OnEnable() {
        if(anim!=null) {
            anim.enabled=false;
        }
        // character has to be assigned before each enable, because Reset sets it to null.
        characterGo=character.gameObject;
    }

    private void Update() {
        if(pickupItem.wasPickedUp) {
            Reset();
        }
        else {
            if(!playing && character.CompareTag("Vacuum") && sfx!=null) {
                sfx.PlayRandom("Vacuum", 1f);
                playing=true;
            }
            // The first update after enabling only makes the body kinematic. Movement starts on
            // the next frame.
            if(rigidbody.isKinematic) {
                // The component switches itself off once the character is inactive, but this
                // frame's move still happens.
                if(!characterGo.activeSelf ) { enabled = false; }
                t+=Time.deltaTime;
                // The eased factor t² reaches 1 after one second. For example, at 0.5 s it is
                // 0.25. The start point adds startVelocity on every frame.
                transform.position = Vector3.Lerp( transform.position + startVelocity, character.position + character.forward, t*t );
            }
            else {
                rigidbody.isKinematic = true;
            }
        }
    }

    public void Reset() {
        t=0;
        playing=false;
        character=null;
        this.enabled=false;
    }
}
