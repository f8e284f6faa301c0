Placeholder for the APR-DRG grouper's mapping control file (umap.ctl), which comes with the vendor's library.
The grouper stand-in (aprlim.c) only checks that it can be read.
