/*
 * The UI.Panels namespace that several action and condition scripts import. It holds no types:
 * the UI classes they use (UIStack and the rest) live in the global namespace.
 */
namespace UI.Panels
{
}
