/// <summary>
/// Wraps one value of type T in a public field that starts at its default.
/// </summary>
public class ObjectContainer<T> {
  public T content = default(T);
}
