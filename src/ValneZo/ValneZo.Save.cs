// Namespace named by `using ValneZo.Save;` (ValneZo.Random); it holds no types.
namespace ValneZo.Save
{
}
