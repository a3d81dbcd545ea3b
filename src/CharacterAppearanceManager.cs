/*
 * The look of each playable character, one entry per CharacterType in enum order: the model the
 * player gets, the picture the selection screen shows and whether it is still locked. The
 * character selectors step through the types with IterateTo, wrapping around at either end.
 */
using UnityEngine;

public class CharacterAppearanceManager : MonoBehaviour
{
	[System.Serializable]
	public class CharacterAppearanceInfo
	{
		public bool locked;
		public GameObject characterPrefab;
		public Texture texture;
	}

	protected static CharacterAppearanceManager mInstance;
	public static CharacterAppearanceManager instance
	{
		get { return mInstance; }
	}

	public CharacterAppearanceInfo[] appearances = new CharacterAppearanceInfo[0];

	void Awake()
	{
		mInstance = this;
	}

	void OnDestroy()
	{
		if (mInstance == this)
		{
			mInstance = null;
		}
	}

	public CharacterAppearanceInfo CharacterAppearanceForType(CharacterType type)
	{
		int index = (int)type;
		if (index < 0 || index >= appearances.Length)
		{
			return null;
		}

		return appearances[index];
	}

	public CharacterType IterateTo(CharacterType type, int step)
	{
		int count = System.Enum.GetValues(typeof(CharacterType)).Length;
		int index = ((int)type + step) % count;
		if (index < 0)
		{
			index += count;
		}

		return (CharacterType)index;
	}
}
