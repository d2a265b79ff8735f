// Each attribute's key is the name of its variable here. Starter knots give the base attributes
// and spend battery; one knot per recipe, found by crafting it.
VAR battery = 4
VAR scrap = 0
VAR code = 0
VAR music = 0
VAR kindness = 0

-> END

=== junkyard ===
You power on in a junkyard, one eye flickering.
+ [Search]
    ~ scrap = scrap + 1
    ~ code = code + 1
    ~ battery = battery - 1
    You dig a coil of scrap and a chip of old code out of the heap.
+ [Rest]
    ~ battery = battery + 1
    You sit still and let the sun trickle into your cells.
- -> END

=== library ===
A terminal in the ruined library still hums.
+ [Search]
    ~ scrap = scrap + 1
    ~ code = code + 1
    ~ battery = battery - 1
    Behind the terminal lie loose wires and a disk of code.
+ [Rest]
    ~ battery = battery + 1
    You plug into the terminal and doze until it goes dark.
- -> END

=== music_box ===
Your scrap and code hum a tune, and a bird lands to listen.
+ [Play it for the bird]
    ~ scrap = scrap + 1
    The bird drops a shiny bolt at your feet, and the tune makes you feel warm.
- -> END

=== kindness_path ===
The bird comes back with its chicks, and you share your tune and your shade.
+ [Stay with them]
    You stay until night, and for the first time you feel like more than a machine.
- -> END
