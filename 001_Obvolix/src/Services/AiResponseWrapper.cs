/*
 * Carries a response of any type together with a success flag and an error message.
 */
namespace Obvolix.Services
{
    public class AiResponseWrapper<T>
    {
        public T Response { get; set; }
        public bool IsSuccess { get; set; }
        public string ErrorMessage { get; set; }
    }
}
