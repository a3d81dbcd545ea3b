/*
 * Once at Start, sets this object's UISprite to the first EnemyDamageable's sprite name and makes
 * it pixel-perfect.
 */
using UnityEngine;

public class BossSpriteLoader : MonoBehaviour
{
	protected UISprite sprite;


	// Use this for initialization
	void Start ()
	{
		sprite = GetComponent<UISprite>();
		if(sprite == null)
		{
			return;
		}

		EnemyDamageable enemy = FindObjectOfType<EnemyDamageable>();
		if(enemy != null)
		{	
			sprite.spriteName = enemy.uiSpriteName;
			sprite.MakePixelPerfect();
		}
	}
}
