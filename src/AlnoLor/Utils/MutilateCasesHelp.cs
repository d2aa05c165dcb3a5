/*
 * Callback type taking a boolean status and an untyped object parameter.
 */
namespace AlnoLor.Utils
{
    public delegate void LTMutilateCaseCallBack(bool status, object objParam);
}
