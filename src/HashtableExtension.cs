/*
 * Copies a non-generic Hashtable into a new typed Dictionary sized to its count. Keys and values
 * whose target type is string are converted with ToString; all others are cast directly.
 */
using System.Collections;
using System.Collections.Generic;

public static class HashtableExtension {
    /// <summary>
    /// Convert Hashtable to a typed Dictionary
    /// </summary>
    public static Dictionary<T1, T2> ToDictionary<T1, T2>(this Hashtable ht) {
        Dictionary<T1, T2> dict;
        
        if (typeof(T1) != typeof(string)) {
            dict = new Dictionary<T1, T2>(ht.Count);   
        } else {
            // For string keys the dictionary compares keys ordinally. The as-cast cannot yield
            // null here, because T1 is string in this branch.
            dict = new Dictionary<string, T2>(ht.Count, System.StringComparer.Ordinal) as Dictionary<T1, T2>;
        }
        
        foreach (DictionaryEntry entry in ht)
        {
            var key = entry.Key;
            var val = entry.Value;

			if (typeof(T1) == typeof(string)) {
            	key = key.ToString();
			}
			if (typeof(T2) == typeof(string)) {
            	val = val.ToString();
			}
            
            // The indexer is used rather than Add, so two keys with the same string form keep
            // whichever entry is enumerated last instead of throwing.
            dict[(T1)key] = (T2)val;
        }
        return dict;     
    }
    
}
