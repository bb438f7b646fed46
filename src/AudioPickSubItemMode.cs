using System;


/// <summary>
/// Values are implicit from Disabled = 0, and Unity stores enum fields as ints, so add new modes at
/// the end or saved selections shift.
/// </summary>
public enum AudioPickSubItemMode
{
    /// <summary>
    /// items are disabled
    /// </summary>
    Disabled = 0,
    /// <summary>
    /// only one item is played, and it is selected randomly
    /// </summary>
    Random,
    /// <summary>
    /// only one item is played, and it is selected randomly, made sure it is not the same item that was just played
    /// </summary>
    RandomNotSameTwice,
    /// <summary>
    /// a sequence of items are played
    /// </summary>
    Sequence,
    /// <summary>
    /// a sequence of items are played, and the sequence is started at a random place in it
    /// </summary>
    SequenceWithRandomStart,
    AllSimultaneously,
	/// <summary>
	/// Only plays two- first inlist and second in list
	/// </summary>
	TwoSimultaneously,
}
