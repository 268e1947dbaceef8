// Namespaces of this part that other parts import without using a type from them
// (020 NewRuleHelper: ZalneVio.Rights.Lib.RightHandling), declared so those usings resolve.

namespace ZalneVio.Rights.Lib.RightHandling
{
}
