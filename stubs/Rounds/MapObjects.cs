// Stand-in for ROUNDS' map-object and scene helpers: NetworkPhysicsObject, PhotonMapObject, SFPolygon (soft-shadow polygon) and DynamicParticles.
using UnityEngine;

// A map object bullets push around.
public class NetworkPhysicsObject : MonoBehaviour
{
    public void BulletPush(Vector2 force, Vector2 localPoint, CharacterData asker)
    {
        Rigidbody2D body = GetComponent<Rigidbody2D>();
        if (body != null && body.bodyType == RigidbodyType2D.Dynamic)
        {
            // whatever its mass, a push of 1000 makes it 1 unit/s faster
            body.AddForce(force / 1000f * body.mass, ForceMode2D.Impulse);
        }
    }
}

// Marks a map object the network keeps in step.
public class PhotonMapObject : MonoBehaviour
{
}

// The shadow outline of a piece of level geometry.
public class SFPolygon : MonoBehaviour
{
    public void CopyFromCollider(Collider2D collider)
    {
    }
}

// The game's particle bursts; nothing is drawn here.
public class DynamicParticles : MonoBehaviour
{
    public static DynamicParticles instance;

    private void Awake()
    {
        instance = this;
    }

    public void PlayBulletHit(float damage, Transform spawnerTransform, HitInfo hit, Color projectielColor)
    {
    }
}
