<html><body><h1><!--##=TABLE.TblCaption##--></h1></body></html>
