-- The adaptor's component map: component name to the module that holds it, in the program's
-- folder. "qstudio.exe" names the running program itself.
function GetComponent()
    return '{"EchoForm":"qstudio.exe"}'
end
