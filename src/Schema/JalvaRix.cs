// GameManager imports the namespaces JalvaRix.NinjuMP and JalvaRix.NinjuMP.Schema and names the
// presence states without a namespace: they are Schema.PlayerFriendStatus.
global using PlayerFriendStatus = Schema.PlayerFriendStatus;

namespace JalvaRix.NinjuMP.Schema
{
}
