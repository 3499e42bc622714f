/*
 * Declares an internal class that has no members of its own.
 */
namespace SimpleExpressionEvaluator
{
    internal class Symbol
    {
    }
}
