// Stand-in for ROUNDS' ApplyCardStats: giving a card to a player (its stats multiply the player's) and, for the mod libraries, taking it back.
using System.Collections.Generic;
using System.Linq;
using UnboundLib.Cards;
using UnityEngine;

public class ApplyCardStats : MonoBehaviour
{
    private static readonly Dictionary<Gun, Color> baseColors = new Dictionary<Gun, Color>();
    private Player playerToUpgrade;

    // This card object goes to the player with that ID.
    public void Pick(int pickerID, bool forcePick = false, PickerType pickerType = PickerType.Player)
    {
        // In this stub, forcePick and pickerType are ignored and the card always goes to the
        // single player with pickerID. In ROUNDS, a team picker type gives it to every player on
        // that team.
        playerToUpgrade = PlayerManager.instance.GetPlayerWithID(pickerID);
        ApplyStats();
    }

    private void ApplyStats()
    {
        if (playerToUpgrade != null)
        {
            AddCard(playerToUpgrade, GetComponent<CardInfo>());
        }
    }

    // HOST.md "Giving a card": stats, projectile colour, objectsToSpawn, then OnAddCard, then currentCards.
    public static void AddCard(Player player, CardInfo card)
    {
        Change(player, card, true);
        CustomCard custom = card.GetComponent<CustomCard>();
        if (custom != null)
        {
            CharacterData d = player.data;
            custom.OnAddCard(player, d.weaponHandler.gun, AmmoOf(player), d, d.healthHandler, player.GetComponent<Gravity>(), d.block, d.stats);
        }
        player.data.currentCards.Add(card.sourceCard != null ? card.sourceCard : card);
    }

    // Undoes the card at that place in the player's cards, which then leave; OnRemoveCard runs last.
    public static void RemoveCard(Player player, int index)
    {
        List<CardInfo> cards = player.data.currentCards;
        if (index < 0 || index >= cards.Count)
        {
            return;
        }
        CardInfo card = cards[index];
        cards.RemoveAt(index);
        if (card == null)
        {
            return;
        }
        Change(player, card, false);
        CustomCard custom = card.GetComponent<CustomCard>();
        if (custom != null)
        {
            CharacterData d = player.data;
            custom.OnRemoveCard(player, d.weaponHandler.gun, AmmoOf(player), d, d.healthHandler, player.GetComponent<Gravity>(), d.block, d.stats);
        }
    }

    private static GunAmmo AmmoOf(Player player)
    {
        return player.data.weaponHandler.gun.GetComponentInChildren<GunAmmo>();
    }

    private static float Scale(float value, float by, bool add)
    {
        return add ? value * by : by == 0f ? value : value / by;
    }

    private static void Change(Player player, CardInfo card, bool add)
    {
        CharacterData data = player.data;
        Gun gun = data.weaponHandler.gun;
        Gun g = card.GetComponent<Gun>();
        if (g != null)
        {
            gun.damage = Scale(gun.damage, g.damage, add);
            gun.attackSpeed = Scale(gun.attackSpeed, g.attackSpeed, add);
            gun.projectileSpeed = Scale(gun.projectileSpeed, g.projectileSpeed, add);
            gun.projectielSimulatonSpeed = Scale(gun.projectielSimulatonSpeed, g.projectielSimulatonSpeed, add);
            int sign = add ? 1 : -1;
            gun.numberOfProjectiles += sign * g.numberOfProjectiles;
            gun.reflects += sign * g.reflects;
            GunAmmo ammo = AmmoOf(player);
            if (ammo != null)
            {
                ammo.maxAmmo = Mathf.Max(1, ammo.maxAmmo + sign * g.ammo);
                ammo.reloadTimeMultiplier = Scale(ammo.reloadTimeMultiplier, g.reloadTime, add);
            }
            ChangeSpawns(gun, g.objectsToSpawn, add);
            ChangeColor(player, gun, g, add);
        }
        CharacterStatModifiers s = card.GetComponent<CharacterStatModifiers>();
        if (s != null)
        {
            data.maxHealth = Scale(data.maxHealth, s.health, add);
            data.health = Mathf.Min(Scale(data.health, s.health, add), data.maxHealth);
            data.stats.movementSpeed = Scale(data.stats.movementSpeed, s.movementSpeed, add);
            data.stats.jump = Scale(data.stats.jump, s.jump, add);
            data.stats.sizeMultiplier = Scale(data.stats.sizeMultiplier, s.sizeMultiplier, add);
            data.stats.lifeSteal += (add ? 1 : -1) * s.lifeSteal;
            data.stats.numberOfJumps += (add ? 1 : -1) * s.numberOfJumps;
            data.stats.respawns += (add ? 1 : -1) * s.respawns;
        }
        Block b = card.GetComponent<Block>();
        if (b != null)
        {
            data.block.cdMultiplier = Scale(data.block.cdMultiplier, b.cdMultiplier, add);
        }
    }

    // Added: appended to the player's gun. Removed: one of each taken out again.
    private static void ChangeSpawns(Gun gun, ObjectsToSpawn[] spawns, bool add)
    {
        if (spawns == null || spawns.Length == 0)
        {
            return;
        }
        List<ObjectsToSpawn> list = (gun.objectsToSpawn ?? new ObjectsToSpawn[0]).ToList();
        foreach (ObjectsToSpawn o in spawns)
        {
            if (add)
            {
                list.Add(o);
            }
            else
            {
                list.Remove(o);
            }
        }
        gun.objectsToSpawn = list.ToArray();
    }

    // A card that sets a projectile colour (anything but black) gives it to the player; removing it
    // brings back the colour of the last card left that sets one, or the gun's own.
    private static void ChangeColor(Player player, Gun gun, Gun g, bool add)
    {
        if (g.projectileColor == Color.black)
        {
            return;
        }
        if (!baseColors.ContainsKey(gun))
        {
            baseColors[gun] = gun.projectileColor;
        }
        if (add)
        {
            gun.projectileColor = g.projectileColor;
            return;
        }
        Gun last = player.data.currentCards.Where(c => c != null).Select(c => c.GetComponent<Gun>())
            .LastOrDefault(x => x != null && x.projectileColor != Color.black);
        gun.projectileColor = last != null ? last.projectileColor : baseColors[gun];
    }
}
