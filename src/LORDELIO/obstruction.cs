/*
 * Declares a class with no state and only an empty constructor.
 */
namespace LORDELIO
{
    class obstruction
    {
        public obstruction()
        {
        }
    }
}
