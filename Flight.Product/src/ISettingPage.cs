/*
 * Settings page contract with a single argument-free Refresh method.
 */
namespace Flight.Product
{
    interface ISettingPage
    {
        void Refresh();

    }
}
