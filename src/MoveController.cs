using UnityEngine;

public class  MoveController: MonoBehaviour
{

    public float MoveSpeed = 10.0f;
    public Vector3 MoveDirection = Vector3.zero;

    void Update()
    {
        MoveDirection = new Vector3(Input.GetAxis("Horizontal"), 0, Input.GetAxis("Vertical"));
        // The move is relative to the facing direction and given in units per second. A diagonal
        // input reaches about 14.1 per second at MoveSpeed 10.
        MoveDirection = transform.TransformDirection(MoveDirection);
        MoveDirection *= MoveSpeed * Time.deltaTime;

        //	Then we add the movement to the player's current position:
        transform.position += MoveDirection;
    }
}
