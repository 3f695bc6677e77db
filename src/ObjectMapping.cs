/// Simple Object mapping.
/// Simply maps from one Object to another
public class ObjectMapping<T, S> {
  public T object0 = default(T);
  public S object1 = default(S);

  /// <summary>
  /// Pairs two values; nothing is checked or copied.
  /// </summary>
  public ObjectMapping(T __object0, S __object1) {
    object0 = __object0;
    object1 = __object1;
  }
}
