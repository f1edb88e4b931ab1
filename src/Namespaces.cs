namespace BSKGADT
{
}

namespace BSKConfigModel
{
}
