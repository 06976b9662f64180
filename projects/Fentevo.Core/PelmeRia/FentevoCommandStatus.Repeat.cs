/*
 * Holds one integer status code, read and written through a plain property.
 */
namespace PelmeRia;

public class FentevoCommandStatus
{
    private			int	_Code;

    public	int	Code
    {
        get
        {
            return _Code;
        }
        set
        {
            _Code = value;
        }
    }
}
