/*
 * Gives one read-and-append interface over either a List<T> or a fixed-size array. When a list is
 * supplied every member delegates to it; otherwise _arrayItems counts how many leading array slots
 * are in use.
 */
using UnityEngine;
using System.Collections.Generic;


public class ListOrArray<T>{
    List<T> _list;
    T[] _array;
    int _arrayItems;

    public ListOrArray(List<T> list) {
        _list = list;
    }

    /// <summary>
    /// An array starts out counted as full, so Count equals its Length until Clear resets the count
    /// to zero.
    /// </summary>
    public ListOrArray(T[] array) {
        _array = array;
        if (_array != null) {
            _arrayItems = _array.Length;
        }
    }

    public void Clear() {
        if (_list != null) {
            _list.Clear();
        }
        // Array slots are not erased. Only the count is reset, so the next AddToList on an array
        // overwrites from index 0.
        _arrayItems = 0;
    }

    public T this[int index] {
        get {
            return _list != null ? _list[index] : _array[index];
        }
    }

    public int Count {
        get {
            return _list != null ? _list.Count : _arrayItems;
        }
    }

    public int Length {
        get {
            return _list != null ? _list.Count : _arrayItems;
        }
    }

    public int BufferSize {
        get {
            return _list != null ? _list.Count : _array.Length;
        }
    }

    public int Capacity {
        get {
            return _list != null ? int.MaxValue : _array.Length;
        }
    }

    public void AddToList(T item) {
        if (_list != null) {
            _list.Add(item);
        } else {
            _array[_arrayItems] = item;
            _arrayItems++;
        }
    }

    public void ReplaceIndex(T item, int index) {
        if (_list != null) {
            _list[index] = item;
        } else {
            _array[index] = item;
            // The count grows to cover the written slot: with 2 items, writing index 5 makes Count
            // 6.
            _arrayItems = Mathf.Max(_arrayItems, index + 1);
        }
    }

    public T[] BufferToArray() {
        if (_list != null) {
            return _list.ToArray();
        }
        return _array;
    }
}
