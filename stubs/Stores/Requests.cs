// Stand-in for the namespace Stores.Requests that src's CurrencyShopContent imports (nothing of it is used).
namespace Stores.Requests
{
}
