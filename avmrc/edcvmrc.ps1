# Opens a VM's console through VMware PowerCLI. avmrc.exe runs it with its arguments in this order:
# server, VM name, user, port, and the password as the DPAPI hex that ConvertTo-SecureString reads.
param($server, $vm, $user, $port, $encpass)

$hcode = [Runtime.InteropServices.Marshal]::PtrToStringAuto([Runtime.InteropServices.Marshal]::SecureStringToBSTR((ConvertTo-SecureString $encpass)))
Connect-Viserver -server $server -User $user -Password $hcode -Port $port
Open-VMConsoleWindow -VM $vm
# Waits for the console window, brings it to the front, then sends Ctrl+Alt+Enter.
$wshell = New-Object -ComObject wscript.shell;
Sleep 5
$wshell.AppActivate('VMWare Remote Control')
Sleep 5
$wshell.SendKeys('^%~')
