/*
 * Plain holders for two values of one type, or of two types.
 */
using Rules;

public class Pair<T> {
    public T First;
	public T Second;
}

public class Pair<T1,T2> {
	public T1 First;
	public T2 Second;
}
