#!/bin/sh
# Runs the test runner given as arguments. Under Mono the process may stay alive after its summary
# (its shutdown waits on a finalizer); once the summary is printed it gets 10 s, then it is
# stopped. Passes when the summary counts tests and no failures or errors.
log=$(mktemp)
"$@" > "$log" 2>&1 &
pid=$!
while kill -0 $pid 2>/dev/null; do
    if grep -q "Total: .* Time:" "$log"; then
        sleep 10
        kill $pid 2>/dev/null
        break
    fi
    sleep 1
done
wait $pid 2>/dev/null
cat "$log"
grep -q "Total: [1-9][0-9]*, Errors: 0, Failed: 0" "$log"
