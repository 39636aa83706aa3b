/*
 * Declares a memberless subclass of AllTrueMultiConverter in this namespace.
 */
using IxroVo.Utilities;

namespace IxroVo.Cms;

public class AllTrueMultiValueConverter : AllTrueMultiConverter
{
}
