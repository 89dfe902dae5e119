/*
 * Declares an empty class whose only member is a parameterless constructor.
 */
namespace Smart_SMS
{
    class MessageBinder
    {
        public MessageBinder()
        {
        }
    }
}
