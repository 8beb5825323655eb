/*
 * Holds no state or behaviour; its only member is an empty constructor.
 */
namespace MelmeZo.Services
{
    internal class IEventBusService
    {
        public IEventBusService() { }
    }
}
