/*
 * Two kinds of action button: a menu or a selection.
 */
namespace StudioMobile.Helpers
{
    public enum ActionButtonTypes { Menu, Selection }
}
