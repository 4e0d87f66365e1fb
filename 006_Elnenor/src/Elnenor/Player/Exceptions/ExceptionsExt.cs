/*
 * Two exception types with no members of their own, both deriving from ApplicationException.
 */
namespace Elnenor.Player.Exceptions
{
    using System;

    public class NotFoundException : ApplicationException
    {
    }

    public class UnauthorizedException : ApplicationException
    {
    }
}
