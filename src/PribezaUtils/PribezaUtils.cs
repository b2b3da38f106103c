/*
 * BendFlower imports this namespace without using anything from it; this declaration only makes
 * the namespace exist.
 */
namespace PribezaUtils
{
}
