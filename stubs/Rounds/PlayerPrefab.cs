// Stand-in for ROUNDS' player prefab: builds the inactive player object PlayerAssigner makes players from.
using Photon.Pun;
using UnityEngine;

public static class PlayerPrefab
{
    // Player (root: PhotonView, GeneralInput, Player, CharacterData, HealthHandler, PlayerVelocity, Gravity,
    // PlayerCollision, Block, Holding, WeaponHandler, CharacterStatModifiers, PlayerAPI, BoxCollider2D 1x2, SpriteRenderer)
    //   LeftHand, RightHand, HandPos
    //   BlockOrb (FollowInactiveHand, SpriteRenderer)
    //   Gun (Rigidbody2D, Holdable, Gun, SpriteRenderer)
    //     Ammo (GunAmmo)
    //     ShootPos (facing along the gun's up, which Holding turns to the aim)
    public static GameObject Build()
    {
        GameObject root = new GameObject("Player");
        root.SetActive(false);
        Object.DontDestroyOnLoad(root);
        // input first, so each frame's input is read before anything acts on it
        PhotonView view = root.AddComponent<PhotonView>();
        GeneralInput input = root.AddComponent<GeneralInput>();
        Player player = root.AddComponent<Player>();
        CharacterData data = root.AddComponent<CharacterData>();
        HealthHandler health = root.AddComponent<HealthHandler>();
        PlayerVelocity velocity = root.AddComponent<PlayerVelocity>();
        root.AddComponent<Gravity>();
        root.AddComponent<PlayerCollision>();
        Block block = root.AddComponent<Block>();
        Holding holding = root.AddComponent<Holding>();
        WeaponHandler weaponHandler = root.AddComponent<WeaponHandler>();
        CharacterStatModifiers stats = root.AddComponent<CharacterStatModifiers>();
        root.AddComponent<PlayerAPI>();
        root.AddComponent<BoxCollider2D>().size = new Vector2(1f, 2f);
        root.AddComponent<SpriteRenderer>();

        GameObject leftHand = Child(root, "LeftHand", new Vector3(-0.6f, -0.2f, 0f));
        GameObject rightHand = Child(root, "RightHand", new Vector3(0.6f, -0.2f, 0f));
        Child(root, "HandPos", new Vector3(0.9f, 0f, 0f));
        GameObject orb = Child(root, "BlockOrb", leftHand.transform.localPosition);
        FollowInactiveHand follow = orb.AddComponent<FollowInactiveHand>();
        follow.leftHand = leftHand;
        follow.rightHand = rightHand;
        orb.AddComponent<SpriteRenderer>();

        GameObject gunObject = Child(root, "Gun", new Vector3(0.9f, 0f, 0f));
        Rigidbody2D gunBody = gunObject.AddComponent<Rigidbody2D>();
        gunBody.gravityScale = 0f;
        holding.holdable = gunObject.AddComponent<Holdable>();
        holding.holdable.rig = gunBody;
        Gun gun = gunObject.AddComponent<Gun>();
        gun.attackSpeed = 0.3f;
        gun.numberOfProjectiles = 1;
        gun.player = player;
        gunObject.AddComponent<SpriteRenderer>();
        Child(gunObject, "Ammo", Vector3.zero).AddComponent<GunAmmo>();
        GameObject shootPos = Child(gunObject, "ShootPos", new Vector3(0f, 0.5f, 0f));
        shootPos.transform.localRotation = Quaternion.Euler(-90f, 0f, 0f);
        gun.shootPosition = shootPos.transform;

        // what the inspector would hold; copies get their own
        player.data = data;
        data.player = player;
        data.input = input;
        data.healthHandler = health;
        data.playerVel = velocity;
        data.weaponHandler = weaponHandler;
        data.block = block;
        data.stats = stats;
        data.view = view;
        weaponHandler.gun = gun;
        return root;
    }

    private static GameObject Child(GameObject parent, string name, Vector3 localPosition)
    {
        GameObject child = new GameObject(name);
        child.transform.SetParent(parent.transform, false);
        child.transform.localPosition = localPosition;
        return child;
    }
}
