/*
 * A single readable and writable StopBrand string property for implementers.
 */
namespace Privotec.Interface
{
    public interface IWeiTuoDetailSetJiHeable
    {
        string StopBrand { get; set; }

    }
}
