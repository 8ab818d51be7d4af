/*
 * Empty class with no members.
 */
namespace WindowsGame1
{
    public class ImageButton
    {
    }
}
