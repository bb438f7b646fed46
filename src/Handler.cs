/// <summary>
/// A generic handler signature with a sender and a contravariant argument type T.
/// </summary>
public delegate void Handler<in T>(object sender, T args);
