public enum GameplayAction 
{
    None,
    TapForAction,

    MoveUpRail,
    MoveDownRail,

    PerformMeleeAttack,
    EndMeleeAttack,
    PerformRangedAttack,
    EndRangedAttack,
    HandleEndOfPlay,

	AcceleratorDown, // to speed up or rewind
	AcceleratorUp, // to go back to normal speed

	MoveRightAcceleratorDown,
	MoveRightAcceleratorUp,

	MoveLeftAcceleratorDown,
	MoveLeftAcceleratorUp,

	JumpUp,
	JumpOff,
	PerformBlock,
	EndBlock,

	PerformBackAttack,

	/// <summary>
	/// Num equals 20, the count of members above it, so keep it last to match.
	/// </summary>
	Num
}
