/*
 * Slows enemies while they are inside the trap's trigger, and plays its sound scaled by
 * Settings.SoundsVolume. Entering divides an enemy's speed and switches it to walk; leaving
 * multiplies by the same factor and switches back to run, so speed 6 becomes 2 and returns to 6.
 */
using UnityEngine;

public class SlowTrap : MonoBehaviour
{
    private void Start()
    {
        var audios = GetComponent<AudioSource>();

        // Volume 0 disables the source, a volume below 1 scales the preset volume, and 1 or more
        // leaves it unchanged.
        if (Settings.SoundsVolume == 0)
            audios.enabled = false;
        else
        {
            if (Settings.SoundsVolume < 1)
            {
                audios.volume *= Settings.SoundsVolume;
            }
            audios.Play();
        }
    }

    private void OnTriggerEnter(Collider collider)
    {
        if (collider.transform.root.tag != "Enemy" || !collider.isTrigger)
            return;

        var enemy = collider.transform.root.GetComponent<Unit>();

        // A set AffectedBySlowName stops slows from stacking. Storing this trap's name means only
        // a trap with that name undoes the slow.
        if (enemy.Dead != 0 || enemy.AffectedBySlowName.Length != 0)
            return;

        enemy.AffectedBySlowName = name;

        if (enemy.name.Contains("yclop"))

            enemy.speed = enemy.speed/1.75f;
        else
            enemy.speed = enemy.speed/3;

        if (enemy.Dead == 0 && !enemy.name.StartsWith("Zombie"))
        {
            enemy.MoveAnimationName = "walk";
            enemy.anim.CrossFade(enemy.MoveAnimationName, 0.08f);
        }
    }

    private void OnTriggerExit(Collider collider)
    {
        if (collider.transform.root.tag != "Enemy" || !collider.isTrigger)
            return;

        var enemy = collider.transform.root.GetComponent<Unit>();

        // An enemy that died inside keeps its reduced speed and recorded name.
        if (enemy.Dead != 0 || enemy.AffectedBySlowName != name)
            return;


        enemy.AffectedBySlowName = string.Empty;

        if (enemy.name.Contains("yclop"))

            enemy.speed = enemy.speed*1.75f;
        else
            enemy.speed = enemy.speed*3;

        if (enemy.Dead == 0 && !enemy.name.StartsWith("Zombie"))
        {
            enemy.MoveAnimationName = "run";
            enemy.anim.CrossFade(enemy.MoveAnimationName, 0.08f);
        }
    }
}
