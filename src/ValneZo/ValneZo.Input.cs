// Namespace named by `using ValneZo.Input;` (SpriteCamera); it holds no types.
namespace ValneZo.Input
{
}
