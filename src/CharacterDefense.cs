/*
 * Takes health through the GameManager singleton when a trigger tagged FastAttack, HeavyAttack or
 * Projectile enters, using the damage set for that tag.
 */
using UnityEngine;

public class CharacterDefense : MonoBehaviour 
{
	public int heavyAttackDamage;
	public int fastAttackDamage;
	public int projectileAttackDamage;

	private void OnTriggerEnter2D(Collider2D col)
	{
		if(col.tag == "FastAttack")
		{
			Singleton<GameManager>.Instance.LoseHealth(fastAttackDamage);
		}
		if(col.tag == "HeavyAttack")
		{
			Singleton<GameManager>.Instance.LoseHealth(heavyAttackDamage);
		}
		if(col.tag == "Projectile")
		{
			Singleton<GameManager>.Instance.LoseHealth(projectileAttackDamage);
		}
	}
}
