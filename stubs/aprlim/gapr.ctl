Placeholder for the APR-DRG grouper's APR control file (gapr.ctl), which comes with the vendor's library.
The grouper stand-in (aprlim.c) only checks that it can be read.
