# Stand-in for the mod loader's BepInEx launch script: starts the game ($1) with the remaining arguments.
exec "$@"
