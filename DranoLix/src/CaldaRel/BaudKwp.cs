/*
 * Sixteen baud choices valued 0 to 15 by declared position, not by speed.
 */
namespace CaldaRel
{
  public enum BaudKwp
  {
    _10K4,
    _9K6,
    _2K4,
    _1K2,
    _15K6,
    _2K,
    _8K,
    _1K,
    _4K8,
    _600,
    _122,
    _60,
    _19K2,
    _38K4,
    _57K6,
    _115K
  }
}
