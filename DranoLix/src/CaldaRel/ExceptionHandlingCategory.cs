/*
 * Change categories; None is 0 and default, then Update, Addition, Deletion.
 */
namespace CaldaRel
{
  public enum ExceptionHandlingCategory
  {
    None,
    Update,
    Addition,
    Deletion
  }
}
