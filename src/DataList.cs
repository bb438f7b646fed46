/*
 * Generic interface that sets and reads a collection source; the setter takes any element type T0,
 * not only T.
 */
using System.Collections;
using System.Collections.Generic;

public interface DataList<T>
{
    void SeteDataListSource<T0>(ICollection<T0> dataList);

    ICollection<T> GetDataListSource();
}
