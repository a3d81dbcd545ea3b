/// <summary>
/// Kinds of animation clip: idle, moving, jumping, attack variants, damage, stun, dying and
/// recovery.
/// </summary>
public enum AnimationClipType
{
	None,
	StandBy,
	Moving,
	Jumping,
	Attacking_Punch,
	Attacking_Kick,
	Attacking_ChargeKick,
	Attacking_SuperKick,
	Attacking_Grab,
	Attacking_Dash,
	Dying,
	Damaged,
	Damaged_StrongKicked,
	Stunned,
	Recover,
}
