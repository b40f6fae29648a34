/*
 * Values cast to int and passed to the form's buttonStatus after each serial step finishes.
 */
namespace WindowsFormsApplication1
{
    enum BUTTONS
    {
        Clear,
        Read,
        Write
    }
}
