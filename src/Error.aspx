<%@ Page Language="C#" %>
<!DOCTYPE html>
<html>
<head><title>Error</title></head>
<body>
    <h3>Your request could not be processed.</h3>
    <p>Please close this window and open Transfer Funds again from the trading terminal.</p>
</body>
</html>
