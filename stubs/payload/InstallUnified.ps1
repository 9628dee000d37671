# Stand-in for PortalLab's own installer (screen-sharing service, input driver, client), another program of the product.
# It takes the setup's arguments, names the action and the payload folder, and exits 0.
param(
 [Parameter(Mandatory=$true)][string]$Payload,
 [ValidateSet('Install','Cleanup','ResetIdentity')][string]$Action='Install'
)
Write-Output "InstallUnified stand-in: $Action, payload $Payload"
exit 0
