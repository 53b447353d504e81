/*
 * Holds a grenade thrown by a boss that hurts a motorcycle on contact. Awake gives it a slippery
 * sphere collider and the grenade layer. It explodes on its own once its boss is gone. When it
 * touches something other than a motorcycle for the first time, its vertical and forward motion
 * are stripped so it slides along the ground.
 */
using UnityEngine;

public class Grenade : MonoBehaviour
{
    public Boss boss;
    public int ATK;
    bool mHitGround;
    void Awake()
    {
        SphereCollider col = gameObject.AddComponent<SphereCollider>();
        col.material = Resources.Load<PhysicMaterial>("Physic Material/slippy");
        gameObject.layer = GameWorldUtils.Layer_Grenade;
    }

    void Update()
    {
        // A destroyed boss tests false here, so its grenades blow up with it.
        if(!boss)
        {
            GameManager.PlayITOEffect("baozha02", null, 5).position = transform.position;
            Destroy(gameObject);
        }
    }
    void OnCollisionEnter(Collision collision)
    {
        Motorcycle motor = collision.gameObject.GetComponent<Motorcycle>();
        if(motor)
        {            
            GameManager.PlayITOEffect("baozha02", motor.transform, 5).position = collision.contacts[0].point;
            motor.BeAttacked(ATK);
            Destroy(gameObject);
        }
        else
        {
            if (!mHitGround)
            {
                // Expects a Rigidbody already on the object; the velocity keeps x, zeroes y and
                // lets z only be zero or negative.
                Rigidbody rigid = gameObject.GetComponent<Rigidbody>();
                rigid.velocity = new Vector3(rigid.velocity.x, 0, Mathf.Min(rigid.velocity.z, 0));
                mHitGround = true;
            }
        }
    }
}
