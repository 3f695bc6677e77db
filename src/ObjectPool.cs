using System.Collections.Generic;

/// Simple ObjectPool
/// Helps clean up after memory after using new T repeated times
public class ObjectPool<T> where T : class, new() {
  List<T> _free = new List<T>();
  List<T> _used = new List<T>();
  
  /// Specify the object type, obj = new T(), to get some memory from the pool..
  public T Get() {
    T item = null;
    if (_free.Count == 0) {
      item = new T();
    }
    else {
      // Takes from the end so removal does not shift the list.
      item = _free[_free.Count - 1];
      _free.RemoveAt(_free.Count - 1);
    }
    _used.Add(item);
    return item;
  }

  /// Free some memory
  public void Free(T __freed) {
    // A freed item not obtained from Get still joins the free list, and freeing twice lists it
    // twice.
    _free.Add(__freed);
    _used.Remove(__freed);
  }

  /// Free all of the memory
  public void FreeAll() {
    // Moves every outstanding item back; earlier references stay usable by callers.
    for (int i = 0; i < _used.Count; i++) {
      _free.Add(_used[i]);
    }
    _used.Clear();
  }
}
