<html><body><h1><!--##=PROJ.ProjName##--></h1><!--## if (PROJ.SecType != 'None') { ##-->secured<!--## } ##--></body></html>
